/*
 * Waits until the application settings are ready, then destroys its whole GameObject in Delivery
 * profile builds.
 */
using System.Collections;
using Belviro.Core;
using UnityEngine;

namespace Belviro
{
    public class RemoveIfDistributionProfileBuild : MonoBehaviour
    {
        private IEnumerator Start()
        {
            while (!SingletonManager.IsReady<ApplicationSettingsBehaviour>())
            {
                yield return null;
            }

            if (!this.ShouldBeEnabled())
            {
                Destroy(gameObject);
            }
        }

        private bool ShouldBeEnabled()
        {
            ApplicationSettingsBehaviour settings = SingletonManager.Get<ApplicationSettingsBehaviour>();
            // A missing profile name is logged as an error, and the object is kept rather than
            // removed.
            if (settings.ApplicationSettings.friendlyProfileName == ProfileFriendlyName.None)
            {
                Logging.LogError("DisableIfDelivery: Invalid ApplicationSettings - No friendly name");
                return true;
            }

            if (settings.ApplicationSettings.friendlyProfileName == ProfileFriendlyName.Delivery)
            {
                return false;
            }

            return true;
        }
    }
}
