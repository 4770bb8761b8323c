/*
 * Drives the options menu. Start waits a frame, attaches click handlers to the assigned button
 * colliders, decides whether debug level select is shown, builds the support tracker text, and
 * repositions the extra grid a frame later. Credits and debug level select are raised as events
 * for the owner to handle. Social buttons forward to a handler beside them, while the rating,
 * survey and support buttons log telemetry and open an external URL. Setup is called separately
 * and spawns the volume slider.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using CrimeLab.FrontEnd;
using Fabric;
using Belviro;
using Belviro.Core;
using Belviro.Localisation;
namespace CrimeLab.Frontend
{
	public class OptionsMenu : MonoBehaviour
	{
		/// <summary>
		/// Raised when the credits button is pressed
		/// </summary>
		public event System.Action Credits;

		/// <summary>
		/// Raised when the debug level select button is pressed
		/// </summary>
		public event System.Action DebugLevelSelect;

		//Nodes
		[SerializeField] private Collider		m_credits;
		/// <summary>
		/// Start uses m_credits without a null check. Every other collider is optional and is
		/// simply left unwired when unassigned.
		/// </summary>
		[SerializeField] private Collider		m_debugLevelSelect;
		[SerializeField] private Collider		m_twitter;
		[SerializeField] private Collider		m_facebook;
		[SerializeField] private Collider		m_gameCenter;
		[SerializeField] private Collider		m_gameCircle;
		[SerializeField] private Collider		m_googlePlay;
		[SerializeField] private Collider		m_emailSupport;
		[SerializeField] private Collider		m_rateThisGame;
		[SerializeField] private Collider		m_takeSurvey;
		/// <summary>
		/// Supplies the build tag values appended to the support tracker. It may be left
		/// unassigned.
		/// </summary>
		[SerializeField] private PropertiesMap	m_buildInformation;
		/// <summary>
		/// Filled by SetSupportLabelText at the end of Start. While it is empty, the email handler
		/// sends a subject only.
		/// </summary>
		private			 string					m_supportLabelText = string.Empty;
		[SerializeField] private VolumeSelect	m_volumeSliderPrefab;
		[SerializeField] private Transform		m_volumeSliderSpawnPoint;

		[SerializeField] private UIGrid			m_extraGrid;

		/// <summary>
		/// Set while the rating, survey or email handler runs, and cleared in its finally block, so
		/// the flag is released even if a step throws.
		/// </summary>
		private bool m_buttonPressed;

		/// <summary>
		/// Keys looked up in m_buildInformation, appended to the tracker in this order.
		/// </summary>
		private static string[] BuildInfoTags = new string[] { "BUILD_CHANGELIST", "BUILD_DATE", "BUILD_TIME", "BUILD_BRANCH" };

		/// <summary>
		/// Spawns the volume slider under its spawn point at zero local offset and unit scale, then
		/// passes the data manager on to it.
		/// </summary>
		public void Setup(GameDataStoreManager dataMan)
		{
			VolumeSelect volume	= Instantiate(m_volumeSliderPrefab) as VolumeSelect;
			Transform t			= volume.GetComponent<Transform>();
			t.parent			= m_volumeSliderSpawnPoint;
			t.localPosition		= Vector3.zero;
			t.localScale		= Vector3.one;

			volume.Setup(dataMan);
		}

		public IEnumerator Start()
		{
            yield return null;

			// The event is raised only when something has subscribed to it.
			UIEventListener.Get(m_credits.gameObject).onClick += delegate( GameObject a)
			{
				if(Credits != null)
                {
                    Credits();
                }
			};

			// Each social button looks for an OptionMenuSocialButtonLogic under its collider's
			// parent and forwards the click with a null sender. If none is found, the click does
			// nothing.
			if(m_twitter != null)
			{
				UIEventListener.Get(m_twitter.gameObject).onClick += delegate( GameObject a)
                {
                    Transform parentButton                              = m_twitter.transform.parent;
                    FrontEnd.OptionMenuSocialButtonLogic button         = parentButton.GetComponentInChildren<FrontEnd.OptionMenuSocialButtonLogic>();

                    if(button != null)
                    {
                        button.OnButtonPressed(null);
                    }
                };
			}

			if(m_facebook != null)
			{
				UIEventListener.Get(m_facebook.gameObject).onClick += delegate( GameObject a)
                {
                    Transform parentButton                              = m_facebook.transform.parent;
                    FrontEnd.OptionMenuSocialButtonLogic button         = parentButton.GetComponentInChildren<FrontEnd.OptionMenuSocialButtonLogic>();

                    if(button != null)
                    {
                        button.OnButtonPressed(null);
                    }
                };
			}

			if(m_gameCenter != null)
			{
				UIEventListener.Get(m_gameCenter.gameObject).onClick += delegate( GameObject a)
                {
                    Transform parentButton                              = m_gameCenter.transform.parent;
                    FrontEnd.OptionMenuSocialButtonLogic button         = parentButton.GetComponentInChildren<FrontEnd.OptionMenuSocialButtonLogic>();

                    if(button != null)
                    {
                        button.OnButtonPressed(null);
                    }
                };
			}

			if(m_gameCircle != null)
			{
				UIEventListener.Get(m_gameCircle.gameObject).onClick += delegate( GameObject a)
                {
                    Transform parentButton                              = m_gameCircle.transform.parent;
                    FrontEnd.OptionMenuSocialButtonLogic button         = parentButton.GetComponentInChildren<FrontEnd.OptionMenuSocialButtonLogic>();

                    if(button != null)
                    {
                        button.OnButtonPressed(null);
                    }
                };
			}

			if(m_googlePlay != null)
			{
				UIEventListener.Get(m_googlePlay.gameObject).onClick += delegate( GameObject a)
                {
                    Transform parentButton                              = m_googlePlay.transform.parent;
                    FrontEnd.OptionMenuSocialButtonLogic button         = parentButton.GetComponentInChildren<FrontEnd.OptionMenuSocialButtonLogic>();

                    if(button != null)
                    {
                        button.OnButtonPressed(null);
                    }
                };
			}

			if(m_debugLevelSelect != null)
			{
				// Visibility starts from the debug build flag. A Release profile forces the button
				// off and a Debug profile forces it on; any other profile, or missing settings,
				// keeps the build flag. For example, a debug build running the Release profile
				// hides the button.
				bool shouldShowDebugMenu					= Debug.isDebugBuild;
				ApplicationSettingsBehaviour settings		= Belviro.Core.SingletonManager.Get<ApplicationSettingsBehaviour>();

				if(settings != null)
				{
					if(settings.ApplicationSettings.friendlyProfileName == ProfileFriendlyName.Release)
					{
						shouldShowDebugMenu					= false;
					}
					else if(settings.ApplicationSettings.friendlyProfileName == ProfileFriendlyName.Debug)
					{
						shouldShowDebugMenu					= true;
					}
				}

				if(shouldShowDebugMenu)
				{
					UIEventListener.Get(m_debugLevelSelect.gameObject).onClick += delegate( GameObject a)
					{
						if(DebugLevelSelect != null)
						{
							DebugLevelSelect();
						}
					};
				}
				else
				{
					// Deactivating the collider's parent hides the whole button, not just its
					// handler.
					m_debugLevelSelect.transform.parent.gameObject.SetActive(false);
				}
			}

			if(m_emailSupport != null)
			{
				UIEventListener.Get(m_emailSupport.gameObject).onClick += delegate( GameObject a)
				{
					OnEmailSupportButton();
				};
			}

			if(m_rateThisGame != null)
			{
				UIEventListener.Get(m_rateThisGame.gameObject).onClick += delegate( GameObject a)
				{
					OnRateThisGameButton();
				};
			}

			if(m_takeSurvey != null)
			{
				UIEventListener.Get(m_takeSurvey.gameObject).onClick += delegate( GameObject a)
				{
					OnTakeTheSurveyButton();
				};
			}

			// Initialise support email tracker
			SetSupportLabelText();

			StartCoroutine(RepositionExtraNode());
		}

		/// <summary>
		/// Waits one more frame, then lays out m_extraGrid, and does nothing if the grid is
		/// unassigned.
		/// </summary>
		private IEnumerator RepositionExtraNode()
		{
            yield return null;

			if(m_extraGrid != null)
			{
				m_extraGrid.Reposition();
			}

			yield break;
		}

		/// <summary>
		/// Ignored while another handler holds m_buttonPressed. Otherwise it logs a RateUsResult
		/// event with Result Like and Context OptionsMenu, then opens the rating URL.
		/// </summary>
		private void OnRateThisGameButton()
		{
			if(m_buttonPressed)
			{
				return;
			}
			m_buttonPressed = true;

			try
			{
				Belviro.Network.Analytics.TelemetryParams param		= new Belviro.Network.Analytics.TelemetryParams("Result", "Like");
				param.Add("Context", "OptionsMenu");
				SingletonManager.Get<Belviro.Network.Analytics.TelemetryManager>().LogEvent("RateUsResult", param);

				//
				// The following code launches the URL for app rating for supported platform (as iOS or Android)
				//
				RatingPopup.OpenRatingUrl();
			}
			finally
			{
				m_buttonPressed = false;
			}
		}

		/// <summary>
		/// Uses the same guard as the rating handler, with the flag cleared in finally.
		/// </summary>
		private void OnTakeTheSurveyButton()
		{
			if(m_buttonPressed)
			{
				return;
			}
			m_buttonPressed = true;

			try
			{
				Belviro.Network.Analytics.TelemetryParams param		= new Belviro.Network.Analytics.TelemetryParams("Result", "Like");
				param.Add("Context", "OptionsMenu");
				SingletonManager.Get<Belviro.Network.Analytics.TelemetryManager>().LogEvent("RateUsResult", param);

				//
				// The following code launches the URL for app rating for supported platform (as iOS or Android)
				//
				RatingPopup.OpenRatingUrl();
			}
			finally
			{
				m_buttonPressed = false;
			}
		}

		/// <summary>
		/// Logs the button press, then opens a mailto URL whose subject is the localised default
		/// subject, URI-escaped.
		/// </summary>
		private void OnEmailSupportButton()
		{
			if (m_buttonPressed)
			{
				return;
			}
			m_buttonPressed = true;

			try
			{
				SingletonManager.Get<Belviro.Network.Analytics.TelemetryManager>().LogEvent("EmailSupportButton");

				string tracker = m_supportLabelText;
				// The tracker is sent Base64-encoded from its UTF-8 bytes, and the raw text goes
				// only to the log. For example, the text ab becomes YWI=.
				if (string.IsNullOrEmpty(tracker) == false)
				{
					Logging.Log("OptionsMenu : SupportTracker = " + tracker);
					tracker = System.Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(tracker));
				}

				StringBuilder url = new StringBuilder();

				LocalisationBehaviour localisationManager = SingletonManager.Get<LocalisationBehaviour>();
				string text = localisationManager.GetText("FrontEnd_EmailSupport_DefaultMailSubject");
				string subject = System.Uri.EscapeUriString(text);
				url.AppendFormat("mailto:support@studio.example?subject={0}", subject);

				// The body is added only when a tracker exists. It holds the localised default
				// text, two encoded line breaks, the label SupportTracker: and the encoded
				// tracker. Without a tracker an error is logged instead.
				if (string.IsNullOrEmpty(tracker) == false)
				{
					text = localisationManager.GetText("FrontEnd_EmailSupport_DefaultMailBody");
					string body = System.Uri.EscapeUriString(text);

					url.Append("&body=");
					url.Append(body);
					url.Append("%0A%0ASupportTracker%3A");
					url.Append(tracker);
				}
				else
				{
					Logging.LogError("OptionsMenu: support tracker is empty");
				}

				Logging.Log("OptionsMenu: email url: " + url.ToString());

				Application.OpenURL(url.ToString());
			}
			finally
			{
				m_buttonPressed = false;
			}
		}

		/// <summary>
		/// Builds the tracker as one comma-separated line: device id, bundle version (with Android
		/// version code and subtarget on Android), the four build tags, quality, resolution, device
		/// model and memory. Each part from version to resolution is skipped when its source is
		/// missing.
		/// </summary>
		private void SetSupportLabelText()
		{
			StringBuilder text = new StringBuilder();

			text.AppendFormat("Device: {0}",	Belviro.Network.Security.DeviceIdManager.DeviceId);

			ApplicationSettingsBehaviour settings = SingletonManager.Get<ApplicationSettingsBehaviour>();
			if (settings != null)
			{
				text.AppendFormat(", v{0}",	settings.ApplicationSettings.bundleVersion);

				if (Application.platform == RuntimePlatform.Android)
				{
					text.AppendFormat(" ({0} {1})", settings.ApplicationSettings.Android.androidVersionCode,
													settings.ApplicationSettings.Android.AndroidBuildSubtarget);
				}
			}

			if (null != m_buildInformation)
			{
				foreach( string  tag in BuildInfoTags)
				{
					text.AppendFormat(", {0}", m_buildInformation.GetString(tag));
				}
			}

			QualityManager quality = SingletonManager.Get<QualityManager>();
			if ( quality != null)
			{
				text.AppendFormat(", q={0}",	quality.Quality.ToString());
			}

			ResolutionManager resolution = SingletonManager.Get<ResolutionManager>();
			if ( resolution != null)
			{
				text.AppendFormat(", {0}x{1}",	resolution.width, resolution.height);
			}

			// SystemInfo reports memory in megabytes.
			text.AppendFormat(", DM={0}, Mem={1}",	SystemInfo.deviceModel, SystemInfo.systemMemorySize);

			m_supportLabelText = text.ToString();
		}
	}
}
