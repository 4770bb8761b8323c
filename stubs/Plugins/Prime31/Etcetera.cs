// Stand-in for Prime31's Etcetera plug-in for Android (EtceteraAndroid, EtceteraAndroidManager): the native text prompt.
// There is no screen here: the player accepts the text offered, a frame later, unless UnityEngine.SignInServices refuses,
// and then the player cancels.
using System;
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void setSystemUiVisibilityToLowProfile(bool useLowProfile)
        {
        }

        public static void setAlertDialogTheme(int theme)
        {
        }

        public static void showAlertPrompt(string title, string message, string promptHint, string promptText, string positiveButton, string negativeButton)
        {
            SignInServices.Answer(() =>
            {
                if (SignInServices.Refuse)
                {
                    EtceteraAndroidManager.promptCancelled();
                }
                else
                {
                    EtceteraAndroidManager.promptFinishedWithText(promptText);
                }
            });
        }
    }

    public static class EtceteraAndroidManager
    {
        public static event Action<string> promptFinishedWithTextEvent;
        public static event Action promptCancelledEvent;

        // The plug-in's messages from the device, each raising its event.
        internal static void promptFinishedWithText(string text)
        {
            promptFinishedWithTextEvent?.Invoke(text);
        }

        internal static void promptCancelled()
        {
            promptCancelledEvent?.Invoke();
        }
    }
}
