/*
 * Shows the build's profile name, profile type and resolution from the application settings, with
 * the Android build subtarget appended on Android.
 */
using System.Text;
using UnityEngine;
using Belviro.Core;

namespace Belviro
{
    public class ProvisionProfileTag : TagBase
    {
		// m_text is used to cache the text
        private string m_text = string.Empty;

        override protected string GetLabelText()
        {
			if (string.IsNullOrEmpty(m_text))
			{
				ApplicationSettingsBehaviour appSettings = SingletonManager.Get<ApplicationSettingsBehaviour>();
				// While the settings are missing this returns empty without caching, so the text
				// is retried on the next GUI pass; once built, it is not rebuilt.
				if (appSettings == null || appSettings.ApplicationSettings == null)
				{
					return string.Empty;
				}

				StringBuilder builder = new StringBuilder();
				builder.AppendFormat("Profile {0} {1} {2}", appSettings.ApplicationSettings.friendlyProfileName, appSettings.ApplicationSettings.profileType, appSettings.ApplicationSettings.resolution);
				if (appSettings.ApplicationSettings.Android != null && Application.platform == RuntimePlatform.Android)
				{
					builder.AppendFormat(" ({0})", appSettings.ApplicationSettings.Android.AndroidBuildSubtarget);
				}

				m_text = builder.ToString();
			}
            return m_text;
        }
    }
}
