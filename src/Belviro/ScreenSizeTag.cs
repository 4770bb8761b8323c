/*
 * Shows the screen size, plus the render size when a ResolutionManager exists, refreshed every
 * five seconds.
 */
using Belviro.Core;
using UnityEngine;

namespace Belviro {
  public class ScreenSizeTag : TagBase {
    private float m_timeleft;
    private string m_displayString = "Width: Height:";
    private float m_updateInterval = 5;

    private void Start() {
      // The first refresh comes one interval after Start, so the placeholder text shows until
      // then.
      m_timeleft = m_updateInterval;
    }

    private void Update() {
      m_timeleft -= Time.deltaTime;
      if (m_timeleft <= 0.0) {
        m_displayString = string.Format( "Width: {0} Height: {1}", Screen.width, Screen.height );
       
		ResolutionManager resolutionManager = SingletonManager.Get<ResolutionManager>();
		if(resolutionManager != null)
		{
			m_displayString += string.Format(" (Render Width: {0} Height: {1})", resolutionManager.width, resolutionManager.height);
		}

		m_timeleft = m_updateInterval;
      }
    }

    override protected string GetLabelText() {
      return m_displayString;
    }
}
}
