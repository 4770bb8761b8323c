/*
 * Shows the texture resolution from the application settings, read once in Start; if the settings
 * are missing then, the label stays empty.
 */
using Belviro.Core;
using UnityEngine;

namespace Belviro {
  public class TexturesSDorDHTag : TagBase {
    private string m_displayString = string.Empty;

    private void Start() {
      ApplicationSettingsBehaviour appSettings = SingletonManager.Get<ApplicationSettingsBehaviour>();
      if (appSettings != null && appSettings.ApplicationSettings != null) {
        m_displayString = "Textures " + appSettings.ApplicationSettings.resolution;
      }
    }

    override protected string GetLabelText() {
      return m_displayString;
    }

  }
}
