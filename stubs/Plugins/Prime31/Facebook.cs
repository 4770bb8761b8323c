// Stand-in for Prime31's Facebook plug-in for Android (FacebookAndroid, FacebookManager and its Graph client Facebook):
// there is no Facebook here. The session signs in as a test player with two friends, and the share dialog writes the
// post to the log. Each answer comes a frame later through UnityEngine.SignInServices, which a test can make refuse.
#pragma warning disable CS0067 // events the game subscribes to that nothing here raises
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public enum FacebookSessionLoginBehavior
    {
        SSO_ONLY,
    }

    public enum FacebookSessionDefaultAudience
    {
        EVERYONE,
    }

    public class P31Error
    {
    }

    public static class FacebookAndroid
    {
        private static readonly List<object> s_permissions = new List<object>();
        private static bool s_sessionValid;

        /// <summary>
        /// Does nothing in this stub, where the plug-in starts the native Facebook SDK;
        /// setSessionLoginBehavior below likewise ignores its argument.
        /// </summary>
        public static void init(bool enableFrictionlessRequests)
        {
        }

        public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
        {
        }

        public static bool isSessionValid()
        {
            return s_sessionValid;
        }

        public static List<object> getSessionPermissions()
        {
            return new List<object>(s_permissions);
        }

        public static void loginWithReadPermissions(string[] permissions)
        {
            SignInServices.Answer(() =>
            {
                if (SignInServices.Refuse)
                {
                    FacebookManager.loginFailed();
                    return;
                }
                s_sessionValid = true;
                Grant(permissions);
                FacebookManager.sessionOpened();
            });
        }

        public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
        {
            SignInServices.Answer(() =>
            {
                if (SignInServices.Refuse || !s_sessionValid)
                {
                    FacebookManager.reauthorizationFailed();
                    return;
                }
                Grant(permissions);
                FacebookManager.reauthorizationSucceeded();
            });
        }

        public static void showFacebookShareDialog(Dictionary<string, object> parameters)
        {
            SignInServices.Answer(() =>
            {
                if (SignInServices.Refuse || !s_sessionValid)
                {
                    FacebookManager.shareDialogFailed();
                    return;
                }
                Debug.Log("Facebook: shared " + Json.encode(parameters));
                FacebookManager.shareDialogSucceeded(new Dictionary<string, object> { { "postId", "100000000000000_1" } });
            });
        }

        public static void logout()
        {
            s_sessionValid = false;
            s_permissions.Clear();
        }

        private static void Grant(string[] permissions)
        {
            s_permissions.AddRange(permissions.Where(p => !s_permissions.Contains(p)));
        }
    }

    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action preLoginSucceededEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action<string> dialogCompletedWithUrlEvent;
        public static event Action<P31Error> dialogFailedEvent;
        public static event Action<object> graphRequestCompletedEvent;
        public static event Action<P31Error> graphRequestFailedEvent;
        public static event Action<bool> facebookComposerCompletedEvent;
        public static event Action reauthorizationSucceededEvent;
        public static event Action<P31Error> reauthorizationFailedEvent;
        public static event Action<Dictionary<string, object>> shareDialogSucceededEvent;
        public static event Action<P31Error> shareDialogFailedEvent;

        // The plug-in's messages from the device, each raising its event.
        internal static void sessionOpened()
        {
            sessionOpenedEvent?.Invoke();
        }

        internal static void loginFailed()
        {
            loginFailedEvent?.Invoke(new P31Error());
        }

        internal static void reauthorizationSucceeded()
        {
            reauthorizationSucceededEvent?.Invoke();
        }

        internal static void reauthorizationFailed()
        {
            reauthorizationFailedEvent?.Invoke(new P31Error());
        }

        internal static void shareDialogSucceeded(Dictionary<string, object> result)
        {
            shareDialogSucceededEvent?.Invoke(result);
        }

        internal static void shareDialogFailed()
        {
            shareDialogFailedEvent?.Invoke(new P31Error());
        }
    }
}

/// <summary>Prime31's Facebook Graph client: the test player's profile with its friends.</summary>
public class Facebook
{
    private const string c_me = "{\"id\":\"100000000000000\",\"name\":\"Test Player\",\"first_name\":\"Test\",\"gender\":\"female\"," +
        "\"friends\":{\"data\":[{\"first_name\":\"Alex\",\"id\":\"100000000000001\"},{\"first_name\":\"Sam\",\"id\":\"100000000000002\"}]}}";

    public static readonly Facebook instance = new Facebook();

    public void graphRequest(string graphPath, Action<string, object> completionHandler)
    {
        SignInServices.Answer(() =>
        {
            if (SignInServices.Refuse || !Prime31.FacebookAndroid.isSessionValid())
            {
                completionHandler("The Graph request was turned down", null);
            }
            else if (graphPath.StartsWith("me?"))
            {
                completionHandler(null, Prime31.Json.decode(c_me));
            }
            else
            {
                // Any path other than one beginning with "me?" fails here with an error string,
                // whereas the real client sends every path to the Graph API.
                completionHandler("Unknown Graph path " + graphPath, null);
            }
        });
    }
}
