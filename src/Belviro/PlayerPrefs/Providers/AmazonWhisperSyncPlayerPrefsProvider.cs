/*
 * Keeps player preference strings in Amazon Whispersync game data and ties readiness to a sync
 * round-trip. Initialise starts a coroutine that waits for application settings, stores the bundle
 * version, subscribes to GameCircle authentication, and then either starts a sync or marks the
 * provider ready. LoadCoroutine waits for the GameCircle manager, calls Synchronize, then polls
 * m_shouldWait, which the Whispersync event handlers wired in Awake clear. Load refuses to start
 * while IsReady is false, so a sync started through Load is not repeated until it ends.
 */
using System.Collections;
using Belviro.Core;
using Belviro.Social.Common;
using Belviro.Social.GameCircle;
using UnityEngine;

namespace Belviro.PlayerPrefs.Providers
{
    /// <summary>
    /// Implementation of the player prefs provider for Amazon Whispersync.
    /// </summary>
    public class AmazonWhisperSyncPlayerPrefsProvider : PlayerPrefsProviderBase
    {
        private string m_gameVersion;
        /// <summary>
        /// Reset to true at the start of every LoadCoroutine; any Whispersync event except
        /// throttling sets it false, which ends that coroutine's wait loop.
        /// </summary>
        private bool m_shouldWait = true;

        public AmazonWhisperSyncPlayerPrefsProvider()
        {

        }

        private string GameVersion
        {
            get { return m_gameVersion; }
        }

        public override void Initialise(global::CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour.WaitingFor waitingFor)
        {
            // StartCoroutine runs the coroutine up to its first yield at once, so if settings are
            // already ready the whole setup, including a possible IsReady = true, finishes before
            // base.Initialise runs.
            StartCoroutine(InitialiseCoroutine());

            base.Initialise(waitingFor);
        }

        private IEnumerator InitialiseCoroutine()
        {
            Logging.Log("GoogleNativePlayerPrefsProvider: Waiting for GooglePlayGameServicesManager to be ready ... ");
            while (!SingletonManager.IsReady<ApplicationSettingsBehaviour>())
            {
                yield return null;
            }

            var gameCircleManager = SingletonManager.Get<AmazonGameCircleManager>();
            gameCircleManager.OnAuthenticateComplete += AmazonGameCirclePlayerPrefsProvider_OnAuthenticateComplete;

            var settings = SingletonManager.Get<ApplicationSettingsBehaviour>();
            m_gameVersion = settings.ApplicationSettings.bundleVersion;

            // When authentication has already completed, whether or not it succeeded, a sync
            // starts at once; otherwise the provider is marked ready now and a later successful
            // authentication starts LoadCoroutine through the handler below.
            if (gameCircleManager.IsAuthenticationComplete)
            {
                StartCoroutine(LoadCoroutine());
            }
            else
            {
                IsReady = true;
            }
        }

        void AmazonGameCirclePlayerPrefsProvider_OnAuthenticateComplete(bool success)
        {
            if (success)
            {
                Debug.Log("A successful authentication with AmazonGameCirclePlayerPrefsProvider, loading new");
                // Starts a sync directly, without the IsReady check that Load applies, so it can
                // overlap a sync begun from Load.
                StartCoroutine(LoadCoroutine());
            }
            else
            {
                Debug.Log("An unsuccessful authentication with AmazonGameCirclePlayerPrefsProvider");
            }
        }

        /// <summary>
        /// The Whispersync events are static, so OnDestroy removes these same seven handlers to
        /// stop callbacks reaching a destroyed component.
        /// </summary>
        void Awake()
        {
            AGSWhispersyncClient.OnAlreadySynchronizedEvent += AGSWhispersyncClient_OnAlreadySynchronizedEvent;
            AGSWhispersyncClient.OnDataUploadedToCloudEvent += AGSWhispersyncClient_OnDataUploadedToCloudEvent;
            AGSWhispersyncClient.OnDiskWriteCompleteEvent += AGSWhispersyncClient_OnDiskWriteCompleteEvent;
            AGSWhispersyncClient.OnFirstSynchronizeEvent += AGSWhispersyncClient_OnFirstSynchronizeEvent;
            AGSWhispersyncClient.OnNewCloudDataEvent += AGSWhispersyncClient_OnNewCloudDataEvent;
            AGSWhispersyncClient.OnSyncFailedEvent += AGSWhispersyncClient_OnSyncFailedEvent;
            AGSWhispersyncClient.OnThrottledEvent += AGSWhispersyncClient_OnThrottledEvent;
        }

        void OnDestroy()
        {
            AGSWhispersyncClient.OnAlreadySynchronizedEvent -= AGSWhispersyncClient_OnAlreadySynchronizedEvent;
            AGSWhispersyncClient.OnDataUploadedToCloudEvent -= AGSWhispersyncClient_OnDataUploadedToCloudEvent;
            AGSWhispersyncClient.OnDiskWriteCompleteEvent -= AGSWhispersyncClient_OnDiskWriteCompleteEvent;
            AGSWhispersyncClient.OnFirstSynchronizeEvent -= AGSWhispersyncClient_OnFirstSynchronizeEvent;
            AGSWhispersyncClient.OnNewCloudDataEvent -= AGSWhispersyncClient_OnNewCloudDataEvent;
            AGSWhispersyncClient.OnSyncFailedEvent -= AGSWhispersyncClient_OnSyncFailedEvent;
            AGSWhispersyncClient.OnThrottledEvent -= AGSWhispersyncClient_OnThrottledEvent;

            var gameCircleManager = SingletonManager.Get<AmazonGameCircleManager>();
            // The manager may already be gone during shutdown, so the unsubscribe is skipped when
            // Get returns null.
            if (gameCircleManager != null)
            {
                gameCircleManager.OnAuthenticateComplete -= AmazonGameCirclePlayerPrefsProvider_OnAuthenticateComplete;
            }
        }

        protected override string ProviderName
        {
            get { return "AmazonWhisperSyncPlayerPrefsProvider"; }
        }

        public override void Load()
        {
            if (IsReady)
            {
                // Clearing IsReady first makes a second Load during this sync log "skipped";
                // LoadCoroutine sets it back to true when the sync reports an outcome.
                IsReady = false;
                Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: Loading now");
                StartCoroutine(LoadCoroutine());
                base.Load();
            }
            else
            {
                Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: Loading skipped");
            }
        }

        public override void Save()
        {
            // SetString has already written values into the game data, so saving only asks
            // Whispersync to flush them.
            AGSWhispersyncClient.Flush();
        }

        public override void DeleteAll()
        {
            // Entries are cleared by setting each latest string key to null; the keys themselves
            // are not removed from the map.
            using (var gameData = AGSWhispersyncClient.GetGameData())
            {
                var keys = gameData.GetLatestStringKeys();
                foreach (var key in keys)
                {
                    using (var data = gameData.GetLatestString(key))
                    {
                        data.Set(null);
                    }
                }
            }
        }

        public override bool HasKey(string key)
        {
            using (var gameData = AGSWhispersyncClient.GetGameData())
            {
                using (var data = gameData.GetLatestString(key))
                {
                    // A key counts as present only when its latest-string entry holds a value.
                    return data.IsSet();
                }
            }
        }

        public override string GetString(string key)
        {
            using (var gameData = AGSWhispersyncClient.GetGameData())
            {
                using (var data = gameData.GetLatestString(key))
                {
                    if (data.IsSet())
                    {
                        return data.GetValue();
                    }
                }
            }
            // Unset keys return string.Empty, so callers need HasKey to tell a stored empty string
            // from an absent key.
            return string.Empty;
        }

        public override void SetString(string key, string stringValue)
        {
            using (var gameData = AGSWhispersyncClient.GetGameData())
            {
                using (var data = gameData.GetLatestString(key))
                {
                    data.Set(stringValue);
                }
            }
        }

        public IEnumerator LoadCoroutine()
        {
            m_shouldWait = true;
            Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: Waiting for AmazonGameCircleManager to be ready ... ");
            while (!SingletonManager.IsReady<AmazonGameCircleManager>())
            {
                yield return null;
            }

            Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: Synchronizing ... ");
            // The sync result arrives later through the static events, not as a return value.
            AGSWhispersyncClient.Synchronize();

            // One frame passes after Synchronize before the flag is polled.
            yield return null;

            // For example, if Synchronize raises OnAlreadySynchronizedEvent, the handler sets
            // m_shouldWait false, this loop exits on the next frame, and IsReady becomes true.
            while (m_shouldWait)
            {
                yield return null;
            }

            IsReady = true;
        }

        /// <summary>
        /// Unlike the other handlers, this one leaves m_shouldWait set, so a throttled sync keeps
        /// LoadCoroutine waiting until another event arrives.
        /// </summary>
        void AGSWhispersyncClient_OnThrottledEvent()
        {
            Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: AGSWhispersyncClient_OnThrottledEvent");
        }

        void AGSWhispersyncClient_OnSyncFailedEvent()
        {
            Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: AGSWhispersyncClient_OnSyncFailedEvent");
            m_shouldWait = false;
        }

        void AGSWhispersyncClient_OnNewCloudDataEvent()
        {
            Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: AGSWhispersyncClient_OnNewCloudDataEvent");
            m_shouldWait = false;
        }

        void AGSWhispersyncClient_OnFirstSynchronizeEvent()
        {
            Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: AGSWhispersyncClient_OnFirstSynchronizeEvent");
            m_shouldWait = false;
        }

        void AGSWhispersyncClient_OnDiskWriteCompleteEvent()
        {
            Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: AGSWhispersyncClient_OnDiskWriteCompleteEvent");
            m_shouldWait = false;
        }

        void AGSWhispersyncClient_OnDataUploadedToCloudEvent()
        {
            Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: AGSWhispersyncClient_OnDataUploadedToCloudEvent");
            m_shouldWait = false;
        }

        void AGSWhispersyncClient_OnAlreadySynchronizedEvent()
        {
            Logging.Log("AmazonWhisperSyncPlayerPrefsProvider: AGSWhispersyncClient_OnAlreadySynchronizedEvent");
            m_shouldWait = false;
        }
    }
}
