using UnityEngine;
using System.Collections;
using System.Text;
using Belviro;
using Belviro.Core;

namespace CrimeLab
{
	public class WaitForSystemInteraction : Interaction
	{
		[SerializeField]
		private UISlider m_progressBar;
		[SerializeField]
		private UILabel m_progressTextLabel;
		[SerializeField]
		private UILabel m_versionText;

		private string m_progressText;

		private float m_startedWaitingInSeconds;
		private float m_minimumWaitTimeInSeconds = 2.0f;

		private int m_lastLogSeconds = -1;
		
		private bool m_showOnlyNotReady = true;

		private bool m_displayProgressText;

		private float m_delay = 0.1f; // seconds to wait before firing once all services are ready.

		public void Start()
		{
			StartCoroutine(WaitingCoroutine());
		}
		
		void OnGUI()
		{
			if (m_displayProgressText && !string.IsNullOrEmpty(m_progressText))
			{
				string[] progressTextLines = m_progressText.Split(new char[]{'\n'});
				foreach (string progressTextLine in progressTextLines)
				{
					GUILayout.Label (progressTextLine);
				}
			}
		}

		private IEnumerator WaitForGameDataAndGetTimeoutSettings()
		{
			yield return new WaitForSeconds(1.0f);
			while (!SingletonManager.IsReadyFromInterface<Belviro.Data.ISettingData>())
			{
				yield return null;
			}

			Belviro.Data.ISettingData settingData =	SingletonManager.GetFromInterface<Belviro.Data.ISettingData>();
			if (settingData.SplashMinimumWaitTimeInSeconds > 0.0f)
			{
				m_minimumWaitTimeInSeconds = settingData.SplashMinimumWaitTimeInSeconds;
			}

			Logging.Log("WaitForSystemInteraction: m_minimumWaitTimeInSeconds = " + m_minimumWaitTimeInSeconds);
		}
		
		private IEnumerator WaitingCoroutine()
		{
			Logging.Log("WaitForSystemInteraction: started");

			m_startedWaitingInSeconds = Time.time;

			yield return new WaitForSeconds(1.0f);
			while (!SingletonManager.IsReady<ApplicationSettingsBehaviour>())
			{
				yield return null;
			}

			ApplicationSettings appSettings = SingletonManager.Get<ApplicationSettingsBehaviour>().ApplicationSettings;

			bool shouldDisplayProgressText = false;
#if UNITY_EDITOR
			shouldDisplayProgressText = true;
#endif
			if (appSettings.friendlyProfileName == ProfileFriendlyName.STAGING)
			{
				shouldDisplayProgressText = true;
			}
			m_displayProgressText = shouldDisplayProgressText;
			if (shouldDisplayProgressText && m_progressTextLabel != null)
			{
				m_progressTextLabel.gameObject.SetActive(true);
			}

			string appVersionDescription = string.Format("v{0}", appSettings.bundleVersion);
			if (m_versionText != null)
			{
				m_versionText.text = appVersionDescription;
			}
			yield return null;

			int total = SingletonManager.GetTotalNumberOfServices();
			Logging.Log("WaitingCoroutine: Number of services " + total);

			yield return StartCoroutine(WaitForGameDataAndGetTimeoutSettings());

			bool continueWaiting = true;
			while (continueWaiting)
			{
				continueWaiting = IterateServices();
				
				float currentWaitTime = Time.time - m_startedWaitingInSeconds;
				if (m_minimumWaitTimeInSeconds > currentWaitTime)
				{
					continueWaiting = true;
				}

				yield return null;
			}

			Invoke("Fire", m_delay);

			Logging.Log("WaitingCoroutine finished");
		}

		private bool IterateServices()
		{
			int total = 0;
			int totalReady = 0;
			StringBuilder progressText = new StringBuilder();
			SingletonManager.IterateServices(delegate (SingletonBehaviour singletonBehaviour) {

				if (singletonBehaviour == null)
				{
					return;
				}

				total++;
				
				bool singletonIsReady = singletonBehaviour.IsReady;
				if (singletonIsReady)
				{
					totalReady++;
				}

				string singletonName = "<unknown>";
				if (!string.IsNullOrEmpty(singletonBehaviour.name))
				{
					singletonName = singletonBehaviour.name;
					if (string.IsNullOrEmpty(singletonName))
					{
						singletonName = "<unknown>";
					}
				}

				string waitingFor = "<unknown>";
				if (singletonBehaviour.WaitingFor != null)
				{
					waitingFor = singletonBehaviour.WaitingFor.GetIsWaitingFor();
					if (string.IsNullOrEmpty(waitingFor))
					{
						waitingFor = "<unknown>";
					}
				}

				bool showThisProgressLine = true;
				if (m_showOnlyNotReady)
				{
					if (singletonIsReady)
					{
						showThisProgressLine = false;
					}
				}
				if (showThisProgressLine)
				{
					progressText.AppendFormat("{0} ({1}, {2})\n", 
					                          singletonName, 
					                          (singletonIsReady == false ? "Not Ready" : "Ready"),
					                          waitingFor);
				}

			});

			float currentWaitTime = Time.time - m_startedWaitingInSeconds;
			if (currentWaitTime > m_minimumWaitTimeInSeconds)
			{
				int currentWaitTimeSeconds = Mathf.FloorToInt(currentWaitTime);
				int currentWaitTimeSecondsModulo5 = currentWaitTimeSeconds % 5;
				if (currentWaitTimeSecondsModulo5 == 0
				    && m_lastLogSeconds != currentWaitTimeSeconds)
				{
					m_lastLogSeconds = currentWaitTimeSeconds;
					Logging.Log("WaitingCoroutine: " + progressText.ToString());
				}
			}

			float isReadyPercentage = 0.0f;
			if (total > 0)
			{
				isReadyPercentage = 0.9f * totalReady / total + 0.1f * currentWaitTime / m_minimumWaitTimeInSeconds;
			}
			if (m_progressBar != null)
			{
				m_progressBar.value = isReadyPercentage;
			}
			m_progressText = progressText.ToString();
			if (m_progressTextLabel != null)
			{
				m_progressTextLabel.text = progressText.ToString();
			}

			const int c_servicesWatchdogThreshold = 10;
			bool continueWaiting = ((total > c_servicesWatchdogThreshold) && (totalReady < total));
			return continueWaiting;
		}
	}
}
