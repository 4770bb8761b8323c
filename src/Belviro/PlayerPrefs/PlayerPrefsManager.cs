/*
 * Coordinates several player-prefs providers supplied by the ProviderManager base. The coroutine
 * waits for DeviceIdManager, initialises the providers, then polls once per frame until each
 * provider reports ready, and only then sets IsReady. Reads go only to the highest-priority
 * provider and fall back to an empty string, zero or false. Writes, Load, Save and DeleteAll go to
 * each provider returned by AllProviders. Every provider call is wrapped so that an exception is
 * logged and the remaining providers are still processed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Belviro.Core;
using Belviro.PlayerPrefs.Providers;
using Belviro.Network.Security;
using UnityEngine;
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour;

namespace Belviro.PlayerPrefs
{
    public class PlayerPrefsManager : ProviderManager, IPlayerPrefsManager
    {
        public override IEnumerator CoroutineInitialise()
        {
            // Yields once before doing anything, so the rest of the coroutine starts no earlier
            // than the next frame.
            yield return null;
            
            // Registers the wait on DeviceIdManager and then polls every frame. There is no
            // timeout, so if DeviceIdManager never becomes ready this coroutine never gets past
            // this loop.
            WaitingFor.SetIsWaitingFor<DeviceIdManager>();
            while (!SingletonManager.IsReady<DeviceIdManager>())
            {
                yield return null;
            }
            
            // Initialise the providers.
            Initialise();
            
            //  Wait until all the providers are ready.
            float startGameTime = Time.time;
            // Holds the last whole-second count that was logged, so the progress message appears
            // at most once per four-second mark even though the check runs every frame.
            int lastPrintoutTime = 0;
            bool isAllProvidersReady = false;
            while (isAllProvidersReady == false)
            {
                yield return null;

                bool isReady = true;
                // If reading IsReady throws, the exception is logged and isReady stays true, so
                // that provider counts as ready on this pass.
                foreach (var provider in AllProviders<PlayerPrefsProviderBase>())
                {
                    try
                    {
                        if (!provider.IsReady)
                        {
                            isReady = false;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.LogException(ex);
                    }
                }
                
                if(isReady)
                {
                    isAllProvidersReady = true;
                }
                else
                {
                    float currentGameTime = Time.time;
                    int waitedFor = (int)(currentGameTime - startGameTime);
                    
                    // waitedFor is truncated to whole seconds. At 4.3 s it is 4, and 4 % 4 == 0
                    // and 4 != 0, so the message is logged and lastPrintoutTime becomes 4. Later
                    // frames in the 4.x range are skipped because the count equals
                    // lastPrintoutTime. At 0.x s nothing is logged, because 0 equals the initial
                    // lastPrintoutTime.
                    int waitedForCheck = waitedFor % 4;
                    if (waitedForCheck == 0 && waitedFor != lastPrintoutTime)
                    {
                        lastPrintoutTime = waitedFor;
                        Logging.Log("PlayerPrefsManager: Waited for " + waitedFor + " seconds");
                    }
                }
            }
            
            // Set only after one full pass finds no provider that is not ready. With no overall
            // timeout, one provider that never becomes ready keeps this false forever.
            IsReady = true;
            
            Logging.Log("PlayerPrefsManager: Finished waiting");
            
            yield return null;
        }
        
        /// <summary>
        /// Initialisation has been completed by all providers.
        /// </summary>
        public bool AllProvidersReady()
        {
            // Makes the same check as the coroutine loop, but only once. A provider whose IsReady
            // throws is logged and skipped, so it does not make the result false.
            foreach (var provider in AllProviders<PlayerPrefsProviderBase>())
            {
                try
                {
                    if (!provider.IsReady)
                        return false;
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
            }
            return true;
        }

        /// <summary>
        /// Load the settings for each provider.
        /// </summary>
        public void Load()
        {
            foreach (var provider in AllProviders<PlayerPrefsProviderBase>())
            {
                try
                {
                    provider.Load();
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Save the settings for each provider.
        /// </summary>
        public void Save()
        {
            foreach (var provider in AllProviders<PlayerPrefsProviderBase>())
            {
                try
                {
                    provider.Save();
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Delete the settings for each provider.
        /// </summary>
        public void DeleteAll()
        {
            foreach (var provider in AllProviders<PlayerPrefsProviderBase>())
            {
                try
                {
                    provider.DeleteAll();
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Check if a given key exists.
        /// Uses the highest priority provider.
        /// </summary>
        /// <param name="key">Key.</param>
        public bool HasKey(string key)
        {
            try
            {
                // The as-cast gives null when the highest-priority provider is missing or is not a
                // PlayerPrefsProviderBase, and then the method returns false.
                var highestPriorityProvider = GetHighestPriorityProvider() as PlayerPrefsProviderBase;

                if (highestPriorityProvider != null)
                    return highestPriorityProvider.HasKey(key);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// GetString
        /// Uses the highest priority provider.  If the key is not present there an empty string is returned.
        /// </summary>
        public string GetString(string key)
        {
            try
            {
                var highestPriorityProvider = GetHighestPriorityProvider() as PlayerPrefsProviderBase;

                // HasKey is checked first, so a missing key returns string.Empty rather than
                // whatever default the provider's GetString would give.
                if (highestPriorityProvider != null && highestPriorityProvider.HasKey(key))
                    return highestPriorityProvider.GetString(key);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets a string key and value on every provider.
        /// </summary>
        public void SetString(string key, string stringValue)
        {
            // Writes go to every provider while reads use only the highest-priority one. A
            // provider that throws is logged and skipped, so after that the stores can hold
            // different values.
            foreach (var provider in AllProviders<PlayerPrefsProviderBase>())
            {
                try
                {
                    provider.SetString(key, stringValue);
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
            }
        }

        /// <summary>
        /// GetInt
        /// Uses the highest priority provider. If the key is not present there zero is returned.
        /// </summary>
        public int GetInt(string key)
        {
            try
            {
                var highestPriorityProvider = GetHighestPriorityProvider() as PlayerPrefsProviderBase;

                // A return of zero cannot be told apart from a stored value of zero. Call HasKey
                // when that matters.
                if (highestPriorityProvider != null && highestPriorityProvider.HasKey(key))
                    return highestPriorityProvider.GetInt(key);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Sets a int key and value on every provider.
        /// </summary>
        public void SetInt(string key, int intValue)
        {
            foreach (var provider in AllProviders<PlayerPrefsProviderBase>())
            {
                try
                {
                    provider.SetInt(key, intValue);
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
            }
        }
    }
}
