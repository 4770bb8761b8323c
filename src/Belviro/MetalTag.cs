/*
 * On iPhone, shows whether the graphics device reports Metal or otherwise OpenGL; on any other
 * platform the component removes itself in Start.
 */
using UnityEngine;

namespace Belviro {
  public class MetalTag : TagBase {
    private bool m_isUsingMetal;
    private string m_displayString = "OpenGL rendering";

    private void Start() {
      if ( Application.platform != RuntimePlatform.IPhonePlayer ) {
        GameObject.Destroy( this );
        return;
      }

      m_isUsingMetal = SystemInfo.graphicsDeviceVersion.StartsWith( "Metal" );
      m_displayString = m_isUsingMetal ? "Metal rendering" : "OpenGL rendering";
    }

    override protected string GetLabelText() {
      return m_displayString;
    }
  }
}
