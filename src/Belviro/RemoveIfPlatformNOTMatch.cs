/*
 * Destroys its GameObject in Start unless the running platform is in the configured list or, on
 * Android, the provider device matches the configured one.
 */
using System.Collections;
using UnityEngine;

namespace Belviro
{
	public class RemoveIfPlatformNOTMatch : MonoBehaviour {
		[SerializeField]
		private RuntimePlatform[] m_platformsToMatch;

		[SerializeField]
		private ProviderDevices m_deviceType;

		private IEnumerator Start() {
			if ( !this.ShouldBeEnabled() ) {
				Destroy( this.gameObject );
			}
			yield return null;
		}
		
		private bool ShouldBeEnabled() {
			bool enabled = false;

			ProviderDevices device = ProviderDevicesHelper.GetDevice();
			// On Android with a device type set, a mismatch removes the object at once and a match
			// keeps it whatever the platform list holds. Elsewhere, or with None, only the
			// platform list decides.
			if((m_deviceType != ProviderDevices.None) && (Application.platform == RuntimePlatform.Android))
			{
				enabled = m_deviceType == device;
				if(!enabled)
				{
					return enabled;
				}
			}

            foreach(var platform in m_platformsToMatch)
            {
                if(Application.platform == platform)
                {
					enabled = true;
					break;
                }
            }
			return enabled;
		}
    }
}
