/*
 * Shows a rate-us dialog with like, not-like and close buttons, logs each choice as telemetry, and
 * records in PlayerPrefs that the user answered. Callers check ShouldShowRatingPopup, build the
 * popup with FactoryCreate and pass a close handler to Initialise. Unity later runs Start, which
 * connects the button colliders to the handlers and builds a device description string. Like opens
 * the store page, not-like opens a support e-mail carrying that string Base64-encoded, and close
 * only runs the handler without marking the popup as seen.
 */
using System;
using System.Text;

using UnityEngine;

using Belviro;
using Belviro.Core;
using Belviro.Localisation;
using Belviro.Network.Analytics;
using Belviro.Network.Security;

namespace CrimeLab
{
    public class RatingPopup : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key that holds 1 once the user picks like or not-like; a missing key or 0
        /// means the popup may be shown.
        /// </summary>
        private const string RatingPopupKey = "RatingPopupDisplayed";

        [SerializeField]
        private Collider m_likeButton;

        [SerializeField]
        private Collider m_notLikeButton;

        [SerializeField]
        private Collider m_closeButton;

        /// <summary>
        /// Source of the tags in BuildInfoTags; when unassigned, build details are left out of the
        /// support text.
        /// </summary>
        [SerializeField]
        private PropertiesMap m_buildInformation;

        /// <summary>
        /// Filled by SetSupportLabelText from Start; if not-like runs before Start, it is still
        /// empty and the e-mail carries no tracker.
        /// </summary>
        private string m_supportLabelText = string.Empty;

        private static string[] BuildInfoTags =
        {
            "BUILD_CHANGELIST",
            "BUILD_DATE",
            "BUILD_TIME",
            "BUILD_BRANCH",
        };

        public delegate void RatingPopupCloseHandler();

        /// <summary>
        /// Set by Initialise; each button handler calls it when it is not null, so the owner
        /// decides how the popup goes away.
        /// </summary>
        private RatingPopupCloseHandler m_closeCallback;

        /// <summary>
        /// Returns null for a missing prefab, and also when the instance has no RatingPopup
        /// component. Parenting comes before the position and scale reset so both apply relative to
        /// the parent, which puts the popup at the parent's origin at unit scale.
        /// </summary>
        public static RatingPopup FactoryCreate(GameObject ratingPopupPrefab, Transform parentTransform)
        {
            if (ratingPopupPrefab == null)
            {
                return null;
            }

            GameObject ratingPopupPrefabInstance = (GameObject)Instantiate(ratingPopupPrefab);

            ratingPopupPrefabInstance.transform.parent = parentTransform;

            ratingPopupPrefabInstance.transform.localPosition = Vector3.zero;
            ratingPopupPrefabInstance.transform.localScale = Vector3.one;

			RatingPopup ratingPopup = ratingPopupPrefabInstance.GetComponent<RatingPopup>();

			// Start does not run inside SetActive but before the object's first Update, so a
			// handler passed to Initialise right after this call is in place before the buttons
			// are connected.
			ratingPopupPrefabInstance.SetActive(true);

			return ratingPopup;
        }

        // Use this for initialization
        void Start()
        {
            TelemetryManager telemetryManager = SingletonManager.Get<TelemetryManager>();
            telemetryManager.LogEvent("RateUsShown");

            if (m_closeButton != null)
            {
                // Each collider is optional; a missing one leaves that choice unavailable. The
                // click argument is ignored.
                UIEventListener.Get(m_closeButton.gameObject).onClick += (a) => OnCloseButtonPressed();
            }

            if (m_notLikeButton != null)
            {
                UIEventListener.Get(m_notLikeButton.gameObject).onClick += (a) => OnNotLikeButtonPressed();
            }

            if (m_likeButton != null)
            {
                UIEventListener.Get(m_likeButton.gameObject).onClick += (a) => OnLikeButtonPressed();
            }

            SetSupportLabelText();
        }

        /// <summary>
        /// Returns true when the key is missing or holds 0, and false once
        /// MarkRatingPopupAsDisplayed has stored 1.
        /// </summary>
        public static bool ShouldShowRatingPopup()
        {
            int popupHasBeenDisplayed = 0;

            if(PlayerPrefs.HasKey(RatingPopupKey))
            {
                popupHasBeenDisplayed = PlayerPrefs.GetInt(RatingPopupKey);
            }

            return popupHasBeenDisplayed == 0;
        }

        private void MarkRatingPopupAsDisplayed()
        {
            PlayerPrefs.SetInt(RatingPopupKey, 1);
        }

        public void Initialise(RatingPopupCloseHandler callback)
        {
            m_closeCallback = callback;
        }

        /// <summary>
        /// Builds one line such as 'Device: &lt;id&gt;, v&lt;bundle&gt; (&lt;code&gt;
        /// &lt;subtarget&gt;), &lt;four build tags&gt;, q=&lt;quality&gt;, &lt;w&gt;x&lt;h&gt;,
        /// DM=&lt;model&gt;, Mem=&lt;MB&gt;'. The settings, build, quality and resolution parts
        /// appear only when their sources exist, and the part in brackets appears only on Android.
        /// </summary>
        private void SetSupportLabelText()
        {
            StringBuilder supportlabelInfo = new StringBuilder();
            supportlabelInfo.AppendFormat("Device: {0}", DeviceIdManager.DeviceId);

            ApplicationSettingsBehaviour appSettings = SingletonManager.Get<ApplicationSettingsBehaviour>();

            if (appSettings != null)
            {
                supportlabelInfo.AppendFormat(", v{0}", appSettings.ApplicationSettings.bundleVersion);

                if (Application.platform == RuntimePlatform.Android)
                {
                    supportlabelInfo.AppendFormat(" ({0} {1})", appSettings.ApplicationSettings.Android.androidVersionCode,
                        appSettings.ApplicationSettings.Android.AndroidBuildSubtarget);
                }
            }

            if (m_buildInformation != null)
            {
                // Add interesting build info.
                foreach (string tag in BuildInfoTags)
                {
                    supportlabelInfo.AppendFormat(", {0}", m_buildInformation.GetString(tag));
                }
            }

            // QualityManager may not always exist (maybe should not be a singleton...)
            QualityManager qualityManager = SingletonManager.Get<QualityManager>();

            if (qualityManager != null)
            {
                supportlabelInfo.AppendFormat(", q={0}", qualityManager.Quality.ToString());
            }

            ResolutionManager resolutionManager = SingletonManager.Get<ResolutionManager>();

            if (resolutionManager != null)
            {
                supportlabelInfo.AppendFormat(", {0}x{1}", resolutionManager.width, resolutionManager.height);
            }

            supportlabelInfo.AppendFormat(", DM={0}, Mem={1}", SystemInfo.deviceModel, SystemInfo.systemMemorySize);

            m_supportLabelText = supportlabelInfo.ToString();
        }

        public void OnLikeButtonPressed()
        {
            TelemetryParams parameters = new TelemetryParams("Result", "Like");
            parameters.Add("Context", "RateUsDialog");

            TelemetryManager telemetryManager = SingletonManager.Get<TelemetryManager>();
            telemetryManager.LogEvent("RateUsResult", parameters);

            // The close handler runs after the URL is opened and before the popup is marked as
            // seen; if OpenRatingUrl throws, both steps are skipped.
            OpenRatingUrl();

            if (m_closeCallback != null)
            {
                m_closeCallback();
            }

            MarkRatingPopupAsDisplayed();
        }

        public static void OpenRatingUrl()
        {
            ApplicationSettingsBehaviour appSettings = SingletonManager.Get<ApplicationSettingsBehaviour>();
            string ratingUrl = appSettings.ApplicationSettings.applicationURL;
            Logging.Log("RatingPopup: OpenRatingUrl: Trying to open ratings page: " + ratingUrl);
            Application.OpenURL(ratingUrl);
        }

        public void OnNotLikeButtonPressed()
        {
            TelemetryParams parameters = new TelemetryParams("Result", "NotLike");
            parameters.Add("Context", "RateUsDialog");

            TelemetryManager telemetryManager = SingletonManager.Get<TelemetryManager>();
            telemetryManager.LogEvent("RateUsResult", parameters);

            // The finally block runs the close handler and marks the popup as seen even if
            // localisation or opening the mail URL throws. Any exception still propagates
            // afterwards.
            try
            {
                string encodedSupportLabelInfo = m_supportLabelText;

                if (!string.IsNullOrEmpty(encodedSupportLabelInfo))
                {
                    Logging.Log("RatingPopup : SupportTracker = " + encodedSupportLabelInfo);
                    // Stores the Base64 form of the UTF-8 bytes, which uses only letters, digits,
                    // '+', '/' and '='. For example, 'Dev' becomes 'RGV2'.
                    encodedSupportLabelInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(encodedSupportLabelInfo));
                }

                StringBuilder emailUrl = new StringBuilder();

                LocalisationBehaviour localisation = SingletonManager.Get<LocalisationBehaviour>();

                string subject = localisation.GetText("FrontEnd_EmailSupport_DefaultMailSubject");
                // EscapeUriString percent-encodes characters that are not allowed in a URI; for
                // example, a space becomes %20.
                string encodedSubject = Uri.EscapeUriString(subject);

                emailUrl.AppendFormat("mailto:support@studio.example?subject={0}", encodedSubject);

                if (!string.IsNullOrEmpty(encodedSupportLabelInfo))
                {
                    string body = localisation.GetText("FrontEnd_EmailSupport_DefaultMailBody");
                    string encodedBody = Uri.EscapeUriString(body);

                    emailUrl.Append("&body=");
                    emailUrl.Append(encodedBody);
                    // Percent-encoded form of two line breaks followed by 'SupportTracker:', which
                    // separates the localised body from the encoded tracker.
                    emailUrl.Append("%0A%0ASupportTracker%3A");
                    emailUrl.Append(encodedSupportLabelInfo);
                }
                else
                {
                    // With no tracker, the mail still opens, but with only a subject.
                    Logging.LogError("RatingPopup: support tracker is empty");
                }

                Logging.Log("RatingPopup: email url: " + emailUrl.ToString());

                Application.OpenURL(emailUrl.ToString());
            }
            finally
            {
                if (m_closeCallback != null)
                {
                    m_closeCallback();
                }

                MarkRatingPopupAsDisplayed();
            }
        }

        public void OnCloseButtonPressed()
        {
            // Cancel is logged and the handler runs, but the popup is not marked as seen, so
            // ShouldShowRatingPopup keeps returning true.
            TelemetryParams parameters = new TelemetryParams("Result", "Cancel");
            parameters.Add("Context", "RateUsDialog");

            TelemetryManager telemetryManager = SingletonManager.Get<TelemetryManager>();
            telemetryManager.LogEvent("RateUsResult", parameters);

            if (m_closeCallback != null)
            {
                m_closeCallback();
            }
        }
    }
}
