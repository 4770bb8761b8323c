/*
 * A player-prefs provider that, while enabled, sends every read to P31Prefs and every write, save
 * and delete to both P31Prefs and the base provider. Initialise disables it for the Enterprise
 * profile, after which all calls fall through to the base implementation. Initialise has to run
 * before Load and the other calls, since it is the only place the enabled flag is cleared. Load
 * synchronises P31Prefs and marks the provider ready whatever the outcome.
 */
using System.Collections.Generic;
using Belviro;
using Belviro.Core;
using Belviro.PlayerPrefs;
using Belviro.PlayerPrefs.Providers;
using UnityEngine;
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour;

namespace Belviro.PlayerPrefs.Providers
{
    public class Prime31CloudPlayerPrefs : PlayerPrefsProviderBase
    {
        private bool m_connectedToP31Events = false;
        /// <summary>
        /// Starts as true and is cleared only in Initialise, so if Initialise is not called the
        /// P31Prefs paths stay active.
        /// </summary>
        private bool m_isEnabled = true;
        
        protected override string ProviderName
        {
            get { return "Prime31CloudPlayerPrefs"; }
        }

        public override void Initialise(WaitingFor waitingFor)
        {
            //  Do not use CloudBinding for enterprise builds.
            ApplicationSettingsBehaviour applicationSettingsBehaviour = SingletonManager.Get<ApplicationSettingsBehaviour>();
            // If the ApplicationSettingsBehaviour singleton is null, the provider stays enabled.
            if (applicationSettingsBehaviour != null && applicationSettingsBehaviour.ApplicationSettings.friendlyProfileName == ProfileFriendlyName.Enterprise)
            {
                Logging.LogWarning("Prime31CloudPlayerPrefs: iCloud is not enabled for Enterprise builds");
                m_isEnabled = false;
            }

            // The base Initialise runs only after the enabled flag has been decided.
            base.Initialise(waitingFor);
        }
        
        public override void Load()
        {
            Logging.Log("Prime31CloudPlayerPrefsProvider: Loading");
            if (m_isEnabled)
            {
                // A failed synchronize is only logged. Loading still continues and the provider is
                // still marked ready.
                bool success = P31Prefs.synchronize();
                if (!success)
                    Logging.LogError("Prime31CloudPlayerPrefsProvider: Error loading P31Prefs");

                if (!m_connectedToP31Events)
                {
                    m_connectedToP31Events = true;
                }
            }
            // Set whether or not the provider is enabled and whether or not sync succeeded, so the
            // manager's readiness loop is not held up by this provider.
            IsReady = true;
        }
        
        void OnDestroy()
        {
            if (m_isEnabled)
            {
                if (m_connectedToP31Events)
                {
                    m_connectedToP31Events = false;
                }
            }
        }

        public override void Save()
        {
            if (m_isEnabled)
                P31Prefs.synchronize();

            base.Save();
        }

        public override void DeleteAll()
        {
            if (m_isEnabled)
                P31Prefs.removeAll();

            base.DeleteAll();
        }

        /// <summary>
        /// While enabled, reads come only from P31Prefs and never consult the base store, even
        /// though writes update both.
        /// </summary>
        public override bool HasKey(string key)
        {
            if (m_isEnabled)
                return P31Prefs.hasKey(key);

            return base.HasKey(key);
        }
        
        public override string GetString(string key)
        {
            if (m_isEnabled)
                return P31Prefs.getString(key);

            return base.GetString(key);
        }
        
        public override void SetString(string key, string stringValue)
        {
            // The value goes to P31Prefs first and then to the base store. Each of the setters
            // follows this same order.
            if (m_isEnabled)
                P31Prefs.setString(key, stringValue);

            base.SetString(key, stringValue);
        }

        public override int GetInt(string key)
        {
            if (m_isEnabled)
                return P31Prefs.getInt(key);

            return base.GetInt(key);
        }

        public override void SetInt(string key, int intValue)
        {
            if (m_isEnabled)
                P31Prefs.setInt(key, intValue);

            base.SetInt(key, intValue);
        }

        private void keyValueStoreDidChangeEvent(List<object> keys)
        {
            Logging.Log("Prime31CloudPlayerPrefs: keyValueStoreDidChangeEvent.  changed keys: ");
            // Logs each changed key as a separate line after the header message.
            foreach (var key in keys)
            {
                Logging.Log(key);
            }
        }
        
        private void ubiquityIdentityDidChangeEvent()
        {
            Logging.Log("Prime31CloudPlayerPrefs: ubiquityIdentityDidChangeEvent");
        }
        
        private void entitlementsMissingEvent()
        {
            Logging.Log("Prime31CloudPlayerPrefs: entitlementsMissingEvent");
        }

    }
}
