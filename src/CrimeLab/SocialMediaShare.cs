/*
 * Opens a social share popup from a button and gives it the localised summary of the current
 * question. Start connects the button collider to OnSocialShareButton. That method replaces any
 * existing popup instance with a new one from SocialSharePopup.FactoryCreate and hands it two
 * callbacks. SocialSharePopupFinished destroys the instance, and GetQuestionText returns the text
 * and can add the question key to the telemetry parameters.
 */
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
    public class SocialMediaShare : MonoBehaviour
    {
        [SerializeField]
        private Collider m_socialMediaButton;

        [SerializeField]
        private CrimeLab.Investigation.ClueMatcher.QuestionClueSlots m_questionClueSlots;

        [SerializeField]
        private GameObject m_socialSharePopupPrefab;

        [SerializeField]
        private GameObject m_socialSharePopupRoot;

        /// <summary>
        /// Set for the length of one OnSocialShareButton call and cleared in its finally block, so
        /// it only turns away a call made while another is still running.
        /// </summary>
        private bool m_shareButtonPressed;

        /// <summary>
        /// The one popup this component owns; it is destroyed before a new popup is made and when
        /// the popup reports that it has finished.
        /// </summary>
        private GameObject m_socialSharePopupPrefabInstance = null;

        // Use this for initialization
        public void Start()
        {
            if (m_socialMediaButton != null)
            {
                UIEventListener.Get(m_socialMediaButton.gameObject).onClick += (a) => OnSocialShareButton();
            }
        }

        void OnSocialShareButton()
        {
            Logging.Log("SocialMediaPanel: Social Media button pressed");

            if (m_shareButtonPressed)
                return;
            m_shareButtonPressed = true;

            try
            {
                // Both checks return early; the finally block still clears the press flag.
                if (m_socialSharePopupPrefab == null)
                {
                    Logging.LogError("SocialMediaPanel: m_socialSharePopupPrefab == null");
                    return;
                }

                if (m_socialSharePopupRoot == null)
                {
                    Logging.LogError("SocialMediaPanel: m_socialSharePopupRoot == null");
                    return;
                }

                // Unity's Destroy takes effect at the end of the frame, so the old popup can exist
                // alongside the new one until then.
                if (m_socialSharePopupPrefabInstance != null)
                {
                    UnityEngine.Object.Destroy(m_socialSharePopupPrefabInstance);
                    m_socialSharePopupPrefabInstance = null;
                }

                // Get the social share object
                SocialSharePopup socialSharePopupPrefabInstance = SocialSharePopup.FactoryCreate(m_socialSharePopupPrefab, m_socialSharePopupRoot.transform);

                // If FactoryCreate returns null, nothing is stored and no callbacks are
                // registered.
                if (socialSharePopupPrefabInstance != null)
                {
                    m_socialSharePopupPrefabInstance = socialSharePopupPrefabInstance.gameObject;
                    socialSharePopupPrefabInstance.Initialise(SocialSharePopupFinished, GetQuestionText);
                }
            }
            finally
            {
                m_shareButtonPressed = false;
            }
        }

        void SocialSharePopupFinished()
        {
            if (m_socialSharePopupPrefabInstance != null)
            {
                UnityEngine.Object.Destroy(m_socialSharePopupPrefabInstance);
                m_socialSharePopupPrefabInstance = null;
            }

            m_shareButtonPressed = false;
        }

        /// <summary>
        /// Returns an empty string when the slots or their question are missing, and leaves the
        /// telemetry parameters untouched in that case. Otherwise it adds QSummaryKey when
        /// parameters are given and returns the localised summary.
        /// </summary>
        string GetQuestionText(TelemetryParams telemetryParams)
        {
            if (m_questionClueSlots == null)
            {
                Logging.LogError("SocialMediaPanel: GetQuestionText: m_questionClueSlots == null");
                return string.Empty;
            }

            if (m_questionClueSlots.Question == null)
            {
                Logging.LogError("SocialMediaPanel: GetQuestionText: m_questionClueSlots.Question == null");
                return string.Empty;
            }

            LocalisationBehaviour localisation = SingletonManager.Get<LocalisationBehaviour>();
            string localisedQuestionText = localisation.GetText(m_questionClueSlots.Question.SummaryKey);

            if (telemetryParams != null)
            {
                telemetryParams.Add("QSummaryKey", m_questionClueSlots.Question.SummaryKey);
            }

            return localisedQuestionText;
        }
    }
}
