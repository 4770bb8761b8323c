/*
 * Shows a popup of social-share buttons and posts a localised question message through whichever
 * share providers are initialised. FactoryCreate builds the popup from a prefab, and Start shows
 * or hides each button and layout according to IsAvailable for each provider. Initialise stores
 * the close callback and the question-text callback, which are only read when a button is pressed.
 * A press sets a shared flag that blocks further presses, then starts a share coroutine plus a
 * one-second timer that clears the flag. Each coroutine runs in this order: get the text, log
 * telemetry, wait for the provider, log in if needed, post. Every exit path, and the close button,
 * ends in FinishedSharing, which calls the close callback at most once.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Belviro;
using Belviro.Core;
using Belviro.Localisation;
using Belviro.Network.Analytics;
using Belviro.Social.Common;
using Belviro.Social.Facebook;
using Belviro.Social.Twitter;
using Belviro.Social.GooglePlay;

namespace CrimeLab
{
    /// <summary>
    /// The button colliders and layout objects below are assigned in the inspector; any of them may
    /// be left null, and Start skips null ones.
    /// </summary>
    public class SocialSharePopup : MonoBehaviour
    {
        //Handler declarations
        public delegate void SocialSharePopupCloseHandler();
        /// <summary>
        /// Receives the telemetry parameters of the current share or cancel, so the callback can
        /// read them before they are logged, and returns the localised question text.
        /// </summary>
        public delegate string GetQuestionTextHandler(TelemetryParams telemetryParams);

        [SerializeField]
        private Collider[] m_facebookButtons;

        [SerializeField]
        private Collider[] m_twitterButtons;

        [SerializeField]
        private Collider m_googlePlusButton;

        [SerializeField]
        private Collider m_closeButton;

        [SerializeField]
        private GameObject m_twoButtonLayout;

        [SerializeField]
        private GameObject m_threeButtonLayout;

        /// <summary>
        /// Cleared after its first call in FinishedSharing, so the popup reports closing once per
        /// Initialise.
        /// </summary>
        private SocialSharePopupCloseHandler m_closeCallback = null;
        private GetQuestionTextHandler m_getQuestionTextCallback = null;

        /// <summary>
        /// While true, every share press is ignored; it is set by a press and cleared by
        /// EnableButtonsCoroutine after one second or by FinishedSharing.
        /// </summary>
        private bool m_shareButtonPressed;

        /// <summary>
        /// Returns null when the prefab is null; it also returns null when the prefab has no
        /// SocialSharePopup component, since GetComponent yields null then.
        /// </summary>
        public static SocialSharePopup FactoryCreate(GameObject socialSharePopupPrefab, Transform parentTransform)
        {
            if (socialSharePopupPrefab == null)
            {
                return null;
            }

            GameObject socialSharePopupPrefabInstance = (GameObject)Instantiate(socialSharePopupPrefab);

            // Setting the parent this way keeps the world transform, so the local position and
            // scale are reset next to place the popup at the parent's origin at unit scale.
            socialSharePopupPrefabInstance.transform.parent = parentTransform;

            socialSharePopupPrefabInstance.transform.localPosition = Vector3.zero;
            socialSharePopupPrefabInstance.transform.localScale = Vector3.one;

            SocialSharePopup socialSharePopup = socialSharePopupPrefabInstance.GetComponent<SocialSharePopup>();

            // Activating the instance makes Unity run Start, which wires up the buttons;
            // Initialise can still be called afterwards, because callbacks are read only when
            // pressed.
            socialSharePopupPrefabInstance.SetActive(true);

            return socialSharePopup;
        }

        /// <summary>
        /// A provider counts as available only if SingletonManager returns an instance and that
        /// instance reports IsInitialised; a missing singleton is logged and gives false.
        /// </summary>
        public static bool IsAvailable<U>() 
                        where U : SingletonBehaviour, ISocialProvider
        {
            ISocialProvider provider = SingletonManager.Get<U>();

            if (provider != null)
            {
                return provider.IsInitialised;
            }

            Logging.Log("SocialProviderManagerBase: IsAvailable: Failed to find " + typeof(U));
            return false;
        }

        // Use this for initialization
        void Start()
        {
            // Listeners are added here and never removed, so they stay for the life of the popup.
            if (m_closeButton != null)
            {
                UIEventListener.Get(m_closeButton.gameObject).onClick += (a) => OnCloseButtonPressed();
            }

            bool facebookAvailable = IsAvailable<RSFacebookManager>();

            bool twitterAvailable = IsAvailable<RSTwitterManager>();

            bool googlePlusAvailable = IsAvailable<GooglePlayManager>();

            // Every collider in each array gets the same treatment: it is shown and hooked to the
            // provider's handler when available, and otherwise hidden with no handler.
            if (m_facebookButtons != null)
            {
                foreach (Collider facebookWidget in m_facebookButtons)
                {
                    if (facebookAvailable)
                    {
                        facebookWidget.gameObject.SetActive(true);

                        UIEventListener.Get(facebookWidget.gameObject).onClick += (a) => OnFacebookButtonPressed();
                    }
                    else
                    {
                        facebookWidget.gameObject.SetActive(false);
                    }
                }
            }

            if (m_twitterButtons != null)
            {
                foreach (Collider twitterWidget in m_twitterButtons)
                {
                    if (twitterAvailable)
                    {
                        twitterWidget.gameObject.SetActive(true);

                        UIEventListener.Get(twitterWidget.gameObject).onClick += (a) => OnTwitterButtonPressed();
                    }
                    else
                    {
                        twitterWidget.gameObject.SetActive(false);
                    }
                }
            }

            if (m_googlePlusButton != null)
            {
                if (googlePlusAvailable)
                {
                    m_googlePlusButton.gameObject.SetActive(true);

                    UIEventListener.Get(m_googlePlusButton.gameObject).onClick += (a) => OnGooglePlusButtonPressed();
                }
                else
                {
                    m_googlePlusButton.gameObject.SetActive(false);
                }
            }

            // The layout depends only on GooglePlayManager: three buttons when it is available,
            // two otherwise, whatever the state of the other two providers.
            if (googlePlusAvailable)
            {
                if(m_twoButtonLayout != null)
                {
                m_twoButtonLayout.SetActive(false);
                }
                if(m_threeButtonLayout != null)
                {
                m_threeButtonLayout.SetActive(true);
                }
            }
            else
            {
                if(m_twoButtonLayout != null)
                {
                m_twoButtonLayout.SetActive(true);
                }
                if(m_threeButtonLayout != null)
                {
                m_threeButtonLayout.SetActive(false);
                }
            }
        }
    
        /// <summary>
        /// Clears the press lock one second after a press, even if the share coroutine is still
        /// waiting on login or posting, so another press can start a second share.
        /// </summary>
        private IEnumerator EnableButtonsCoroutine()
        {
            yield return new WaitForSeconds(1.0f);
            m_shareButtonPressed = false;
            yield return null;
        }
    
        /// <summary>
        /// Either callback may be null; a null question-text callback makes every share coroutine
        /// log the problem and finish at once.
        /// </summary>
        public void Initialise(SocialSharePopupCloseHandler closeCallback, GetQuestionTextHandler getQuestionTextCallback)
        {
            m_closeCallback = closeCallback;
            m_getQuestionTextCallback = getQuestionTextCallback;
        }

        /// <summary>
        /// All three press handlers share one lock, so a press on any provider blocks presses on
        /// the others until the lock clears.
        /// </summary>
        public void OnGooglePlusButtonPressed()
        {
            if(m_shareButtonPressed)
                return;
            m_shareButtonPressed = true;

            StartCoroutine(GooglePlusShareCoroutine());
            StartCoroutine(EnableButtonsCoroutine());
        }

        public void OnFacebookButtonPressed()
        {
            if(m_shareButtonPressed)
                return;
            m_shareButtonPressed = true;

            StartCoroutine(FacebookShareCoroutine());
            StartCoroutine(EnableButtonsCoroutine());
         }

        public void OnTwitterButtonPressed()
        {
            if(m_shareButtonPressed)
                return;
            m_shareButtonPressed = true;

            StartCoroutine(TwitterShareCoroutine());
            StartCoroutine(EnableButtonsCoroutine());
        }

        /// <summary>
        /// Logs a "SocialShare" event with Result "Cancel" and the scene name; the question-text
        /// callback is called on the same parameters object first, and its returned text is
        /// discarded.
        /// </summary>
        public void OnCloseButtonPressed()
        {
            TelemetryParams parameters = new TelemetryParams("Result", "Cancel");
            parameters.Add("CurrentScene", Application.loadedLevelName);

            if (m_getQuestionTextCallback != null)
            {
                m_getQuestionTextCallback(parameters);
            }

            TelemetryManager telemetryManager = SingletonManager.Get<TelemetryManager>();
            telemetryManager.LogEvent("SocialShare", parameters);

            // Clears the press lock and fires the close callback, just as a finished share does.
            FinishedSharing();
        }

        /// <summary>
        /// Runs at the end of every share path and on close; the callback is nulled after its call,
        /// so a second call only clears the press lock.
        /// </summary>
        void FinishedSharing()
        {
            m_shareButtonPressed = false;

            if (m_closeCallback != null)
            {
                m_closeCallback();
                m_closeCallback = null;
            }
        }

        /// <summary>
        /// Frame by frame the steps are: one frame for the GUI, text lookup, telemetry, wait for
        /// the provider to be ready, optional login, then the post. An early failure ends in
        /// FinishedSharing without posting.
        /// </summary>
        private IEnumerator TwitterShareCoroutine()
        {
            // give the GUI time to update
            yield return null;

            if (m_getQuestionTextCallback == null)
            {
                Logging.Log("SocialSharePopup: TwitterShareCoroutine: Failed to get valid text to post (m_getTextToPostCallback == null)");
                FinishedSharing();
                yield break;
            }

            // The telemetry parameters are built before the text lookup because the question-text
            // callback receives them; the event is logged only if formatting gives non-empty text.
            TelemetryParams parameters = new TelemetryParams("Network", "Twitter");
            parameters.Add("Result", "Ok");
            parameters.Add("CurrentScene", Application.loadedLevelName);
            
            ApplicationSettings applicationSettings = SingletonManager.Get<ApplicationSettingsBehaviour>().ApplicationSettings;

            string localisedQuestionText = m_getQuestionTextCallback(parameters);

            LocalisationBehaviour localisation = SingletonManager.Get<LocalisationBehaviour>();

            // The question text is inserted into the provider-specific localised template; a null
            // or empty result ends the share before any telemetry is logged.
            string localisedMessage = localisation.GetFormattedText("FrontEnd_ClueMatcher_ShareQuestion_TwitterPostText", localisedQuestionText);

            if (string.IsNullOrEmpty(localisedMessage))
            {
                Logging.Log("SocialSharePopup: TwitterShareCoroutine: Failed to get valid text to post");
                FinishedSharing();
                yield break;
            }

            // Telemetry is logged before login, so a share the user later abandons at login is
            // still logged with Result "Ok".
            TelemetryManager telemetryManager = SingletonManager.Get<TelemetryManager>();
            telemetryManager.LogEvent("SocialShare", parameters);

            // wait until the provider is ready before trying to use it!
            while (!SingletonManager.IsReady<RSTwitterManager>())
            {
                yield return null;
            }

            RSTwitterManager provider = SingletonManager.Get<RSTwitterManager>();

            // Login - if necessary
            if (!provider.IsLoggedIn)
            {
                // The login callback sets both locals; the loop below polls waitingForLogin once
                // per frame until the callback has run.
                bool waitingForLogin = true;
                bool hasUserCancelled = true;

                provider.Login(
                    (result) =>
                    {
                        hasUserCancelled = !result;
                        waitingForLogin = false;
                    });

                while (waitingForLogin)
                {
                    yield return null;
                }

                // The share stops if the callback reported failure or if the provider still
                // reports no login after a successful callback.
                if (hasUserCancelled || !provider.IsLoggedIn)
                {
                    Logging.Log("SocialSharePopup: TwitterShareCoroutine: User cancelled login");
                    FinishedSharing();
                    yield break;
                }
            }

            // A fixed picture URL is passed with the message; the third argument to PostShare is
            // null.
            string shortPictureUrl = "https://share.example/socialshare";

            // Create the link to share
            if (!provider.PostShare(
                    localisedMessage,
                    shortPictureUrl,
                    null,
                    (result) =>
                    {
                        // The completion result is ignored; success or failure of the post both
                        // end the share.
                        FinishedSharing();
                    }))
            {
                // PostShare returning false means no completion callback is expected, so the share
                // is finished here instead.
                FinishedSharing();
            }
        }

        /// <summary>
        /// Follows the same steps as TwitterShareCoroutine, with RSFacebookManager, the "Facebook"
        /// network tag and the Facebook link-text template.
        /// </summary>
        private IEnumerator FacebookShareCoroutine()
        {
            // give the GUI time to update
            yield return null;

            if (m_getQuestionTextCallback == null)
            {
                Logging.Log("SocialSharePopup: FacebookShareCoroutine: Failed to get valid text to post (m_getTextToPostCallback == null)");
                FinishedSharing();
                yield break;
            }

            TelemetryParams parameters = new TelemetryParams("Network", "Facebook");
            parameters.Add("Result", "Ok");
            parameters.Add("CurrentScene", Application.loadedLevelName);

            // The parameters passed here carry Network "Facebook", Result "Ok" and the current
            // scene name.
            string localisedQuestionText = m_getQuestionTextCallback(parameters);

            LocalisationBehaviour localisation = SingletonManager.Get<LocalisationBehaviour>();

            string localisedMessage = localisation.GetFormattedText("FrontEnd_ClueMatcher_ShareQuestion_FacebookLinkText", localisedQuestionText);

            if (string.IsNullOrEmpty(localisedMessage))
            {
                Logging.Log("SocialSharePopup: FacebookShareCoroutine: Failed to get valid text to post");
                FinishedSharing();
                yield break;
            }

            TelemetryManager telemetryManager = SingletonManager.Get<TelemetryManager>();
            telemetryManager.LogEvent("SocialShare", parameters);

            // wait until the provider is ready before trying to use it!
            while (!SingletonManager.IsReady<RSFacebookManager>())
            {
                yield return null;
            }

            RSFacebookManager provider = SingletonManager.Get<RSFacebookManager>();

            // Login - if necessary
            if (!provider.IsLoggedIn)
            {
                bool waitingForLogin = true;
                bool hasUserCancelled = true;

                provider.Login(
                    (result) =>
                    {
                        hasUserCancelled = !result;
                        waitingForLogin = false;
                    });

                while (waitingForLogin)
                {
                    yield return null;
                }

                // A failed or cancelled login ends the share with only a log line; the telemetry
                // logged above is not changed.
                if (hasUserCancelled || !provider.IsLoggedIn)
                {
                    Logging.Log("SocialSharePopup: FacebookShareCoroutine: User cancelled login");
                    FinishedSharing();
                    yield break;
                }
            }

            string shortPictureUrl = "https://share.example/socialshare";

            // Create the link to share
            if(! provider.PostShare(
                    localisedMessage,
                    shortPictureUrl,
                    null,
                    (result) =>
                    {
                        FinishedSharing();
                    }
                ) )
            {
                // Finishes at once when PostShare declines; otherwise the completion callback
                // above does it.
                FinishedSharing();
            }
        }

        /// <summary>
        /// Follows the same steps as the other two coroutines, with GooglePlayManager, the
        /// "GooglePlus" network tag and its own text template.
        /// </summary>
        private IEnumerator GooglePlusShareCoroutine()
        {
            // give the GUI time to update
            yield return null;

            if (m_getQuestionTextCallback == null)
            {
                Logging.Log("SocialSharePopup: GooglePlusShareCoroutine: Failed to get valid text to post (m_getTextToPostCallback == null)");
                FinishedSharing();
                yield break;
            }

            TelemetryParams parameters = new TelemetryParams("Network", "GooglePlus");
            parameters.Add("Result", "Ok");
            parameters.Add("CurrentScene", Application.loadedLevelName);

            // The callback receives parameters carrying Network "GooglePlus", Result "Ok" and the
            // current scene name.
            string localisedQuestionText = m_getQuestionTextCallback(parameters);

            LocalisationBehaviour localisation = SingletonManager.Get<LocalisationBehaviour>();

            string localisedMessage = localisation.GetFormattedText("FrontEnd_ClueMatcher_ShareQuestion_GooglePlusText", localisedQuestionText);

            if (string.IsNullOrEmpty(localisedMessage))
            {
                Logging.Log("SocialSharePopup: GooglePlusShareCoroutine: Failed to get valid text to post");
                FinishedSharing();
                yield break;
            }

            TelemetryManager telemetryManager = SingletonManager.Get<TelemetryManager>();
            telemetryManager.LogEvent("SocialShare", parameters);

            // wait until the provider is ready before trying to use it!
            while (!SingletonManager.IsReady<GooglePlayManager>())
            {
                yield return null;
            }

            GooglePlayManager provider = SingletonManager.Get<GooglePlayManager>();

            // Login - if necessary
            if (!provider.IsLoggedIn)
            {
                bool waitingForLogin = true;
                bool hasUserCancelled = true;

                provider.Login(
                    (result) =>
                    {
                        hasUserCancelled = !result;
                        waitingForLogin = false;
                    });

                while (waitingForLogin)
                {
                    yield return null;
                }

                // Same rule as the other providers: a false login result or a provider that is
                // still not logged in ends the share.
                if (hasUserCancelled || !provider.IsLoggedIn)
                {
                    Logging.Log("SocialSharePopup: GooglePlusShareCoroutine: User canceled login");
                    FinishedSharing();
                    yield break;
                }
            }

            string shortPictureUrl = "https://share.example/socialshare";

            // Create the link to share
            if(! provider.PostShare(
                    localisedMessage,
                    shortPictureUrl,
                    null,
                    (result) =>
                    {
                        FinishedSharing();
                    }
                ) )
            {
                // A false return from PostShare finishes the share here, as no completion callback
                // is expected.
                FinishedSharing();
            }
        }
    }
}
