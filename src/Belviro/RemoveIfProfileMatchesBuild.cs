/*
 * Waits for the application settings, then destroys its GameObject when the profile is listed and
 * the build kind matches m_debugInfoMatch.
 */
using System.Collections;
using Belviro.Core;
using UnityEngine;

namespace Belviro
{
	public class RemoveIfProfileMatchesBuild : MonoBehaviour 
    {
        [SerializeField]
        private ProfileFriendlyName[] m_deleteProfileMatches;

        [SerializeField]
        private BuildDebugInfoType m_debugInfoMatch;

		private IEnumerator Start() 
        {
			while ( !SingletonManager.IsReady<ApplicationSettingsBehaviour>() ) 
            {
				yield return null;
			}

			if ( !this.ShouldBeEnabled() ) 
            {
				Destroy( this.gameObject );
			} 
        }
		
		private bool ShouldBeEnabled() 
        {
			ApplicationSettingsBehaviour settings = SingletonManager.Get<ApplicationSettingsBehaviour>();
            var profileName = settings.ApplicationSettings.friendlyProfileName;

            // Only the first listed match is decided, and an unlisted profile keeps the object.
            for (int i = 0; i < m_deleteProfileMatches.Length; i++)
            {
                if (profileName == m_deleteProfileMatches[i])
                {
                    bool shouldBeEnabledD = true;
                    // Debug removes the object only in debug builds, Release only in non-debug
                    // builds, and Any or an unknown value removes it regardless. Example: a listed
                    // profile with Release in a debug build returns true, so the object stays.
                    switch (m_debugInfoMatch)
                    {
                        case BuildDebugInfoType.Debug:
                            if (Debug.isDebugBuild)
                            {
                                shouldBeEnabledD = false;
                            }
                            break;
                        case BuildDebugInfoType.Release:
                            if (!Debug.isDebugBuild)
                            {
                                shouldBeEnabledD = false;
                            }
                            break;
                        case BuildDebugInfoType.Any:
                        default:
                            shouldBeEnabledD = false;
                            break;
                    }
                    
                    return shouldBeEnabledD;
                }
            }

			return true;
		}
    }
}
