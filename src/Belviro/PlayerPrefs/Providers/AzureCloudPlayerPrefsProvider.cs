/*
 * Keeps an in-memory dictionary copy of the player preferences and syncs it with a cloud save
 * service, while every write is also passed on to the local store in the base class. Load starts a
 * coroutine that waits for networking and settings, downloads the cloud copy on a worker thread,
 * then reconciles cloud and local data by game version and modified time before setting IsReady
 * and starting a polling loop once. The getters and setters use the dictionary under m_lock when
 * it exists and fall back to the base store otherwise. Save only raises a flag, which the poll
 * loop turns into a throttled upload on a worker thread. The main thread and the worker threads
 * share m_data, the timestamps, the user id and the flag through m_lock, and each worker signals a
 * ManualResetEvent that the coroutine checks each frame without blocking.
 */
#region Using

using System;
using System.Security.Authentication;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Diagnostics;

using Debug = UnityEngine.Debug;

using UnityEngine;

using Belviro;
using Belviro.Core;
using Belviro.Network;
using Belviro.Network.Analytics;
using Belviro.Network.Security;

#endregion

namespace Belviro.PlayerPrefs.Providers
{
    /// <summary>
    /// A MonoBehaviour-style provider, since it starts coroutines. Its public accessors work on the
    /// main thread, while the download and upload run on plain threads that read this instance's
    /// fields.
    /// </summary>
    public class AzureCloudPlayerPrefsProvider : PlayerPrefsProviderBase
    {

        #region Constants

        /// <summary>
        /// The single monitor that guards m_data, the save flag, the timestamps, the user id and
        /// the social ids. Monitor locks are reentrant, so a method that already holds it, such as
        /// ReconcileCloudAndLocal, can call GetString without deadlocking.
        /// </summary>
        private object m_lock = new object();

        #endregion

        #region Fields

        /// <summary>
        /// The cloud copy of the preferences. It is null until LoadCoroutine or CreateNewData
        /// assigns it, and while it is null every accessor falls back to the base local store.
        /// </summary>
        private PlayerPrefs.Providers.Data.CloudData m_data;

        /// <summary>
        /// Set by Save and cleared by PollSaveCoroutine just before an upload starts. A failed
        /// upload sets it again so the next poll retries.
        /// </summary>
        private bool m_shouldSave = false;
        /// <summary>
        /// Guards against a second poll loop, because LoadCoroutine can run again through
        /// LoadAndThenSaveCoroutine.
        /// </summary>
        private bool m_savePollingStarted = false;

        private ProfileFriendlyName m_currentFriendlyProfileName;
        private ProfileType m_currentProfileType;
        private Resolution m_currentResolution;
        private string m_gameVersion;
        private string m_devicePlatform;
        private string m_sysInfo;
        /// <summary>
        /// True from the start of Load until LoadCoroutine finishes. LoadAndThenSaveCoroutine uses
        /// it to avoid starting a second load while one is in progress.
        /// </summary>
        private bool m_isLoading = true;
        private DateTime m_lastUploaded = DateTime.MinValue;
        private DateTime m_lastDownloaded = DateTime.MinValue;
        private Guid m_userId = Guid.Empty;
        private bool m_isCloudSaveEnabled = false;

        /// <summary>
        /// The Time.time value of the last upload attempt. It starts at zero, so the first upload
        /// can happen once Time.time reaches the wait interval.
        /// </summary>
        private float m_lastSyncInSeconds = 0.0f;
        /// <summary>
        /// The minimum number of seconds between uploads. It stays 30 unless the settings data
        /// supplies a positive value.
        /// </summary>
        private float m_waitIntervalBetweenSyncInSeconds = 30.0f;

        #endregion

        #region Visible in editor

        /// <summary>
        /// Chosen in the editor. It selects the server whose details both the download and the
        /// upload request use, so leaving it as None depends on how GetServerDetails handles that
        /// value.
        /// </summary>
        [SerializeField]
        private Servers m_server = Servers.None;

        #endregion

        #region Socials

        /// <summary>
        /// Social account ids that are sent with every download and upload request. They default to
        /// empty strings.
        /// </summary>
        string m_facebookId = string.Empty;
        string m_googlePlusId = string.Empty;
        string m_twitterId = string.Empty;
        string m_gameCenterId = string.Empty;
        string m_gameCircleId = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// Written by the upload worker thread after each response, so access goes through m_lock.
        /// </summary>
        private DateTime LastUploaded
        {
            get
            {
                lock (m_lock)
                {
                    return m_lastUploaded;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_lastUploaded = value;
                }
            }
        }

        /// <summary>
        /// Written by the download worker thread when cloud data arrives, and reset to MinValue by
        /// CreateNewData.
        /// </summary>
        private DateTime LastDownloaded
        {
            get
            {
                lock (m_lock)
                {
                    return m_lastDownloaded;
                }
            }
            set
            {
                m_lastDownloaded = value;
            }
        }

        /// <summary>
        /// Captured on the main thread in Load, because Application.platform is read there and not
        /// on the worker thread that sends it.
        /// </summary>
        private string DevicePlatform
        {
            get
            {
                return m_devicePlatform;
            }
        }

        /// <summary>
        /// This value and the profile and version values below are copied from the application
        /// settings in LoadCoroutine before any request is built. The worker threads only read
        /// them.
        /// </summary>
        private Resolution CurrentResolution
        {
            get
            {
                return m_currentResolution;
            }
        }

        private ProfileType CurrentProfileType
        {
            get
            {
                return m_currentProfileType;
            }
        }

        private ProfileFriendlyName CurrentProfileFriendlyName
        {
            get
            {
                return m_currentFriendlyProfileName;
            }
        }

        private string SysInfo
        {
            get
            {
                return m_sysInfo;
            }
        }

        private string GameVersion
        {
            get
            {
                return m_gameVersion;
            }
        }

        private string FacebookId
        {
            get
            {
                lock (m_lock)
                {
                    return m_facebookId;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_facebookId = value;
                }
            }
        }

        private string TwitterId
        {
            get
            {
                lock (m_lock)
                {
                    return m_twitterId;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_twitterId = value;
                }
            }
        }

        private string GooglePlusId
        {
            get
            {
                lock (m_lock)
                {
                    return m_googlePlusId;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_googlePlusId = value;
                }
            }
        }

        private string GameCenterId
        {
            get
            {
                lock (m_lock)
                {
                    return m_gameCenterId;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_gameCenterId = value;
                }
            }
        }

        private string GameCircleId
        {
            get
            {
                lock (m_lock)
                {
                    return m_gameCircleId;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_gameCircleId = value;
                }
            }
        }

        private Guid UserId
        {
            get
            {
                lock (m_lock)
                {
                    return m_userId;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_userId = value;
                }
            }
        }

        /// <summary>
        /// The fixed name this provider reports to the base class.
        /// </summary>
        protected override string ProviderName
        {
            get
            {
                return "AzureCloudPlayerPrefsProvider";
            }
        }

        #endregion

        #region Properties (using locking)

        /// <summary>
        /// Read by the poll coroutine and written by Save, the poll loop and
        /// LoadAndThenSaveCoroutine, so each access is locked.
        /// </summary>
        private bool ShouldSave
        {
            get
            {
                lock (m_lock)
                {
                    return m_shouldSave;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_shouldSave = value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gathers the system info and platform string before the load coroutine starts, so both
        /// are ready when the download request is built on the worker thread.
        /// </summary>
        public override void Load()
        {
            m_isLoading = true;

            m_sysInfo = NetworkHelper.GetSysInfo();
            m_devicePlatform = Application.platform.ToString();
            StartCoroutine(LoadCoroutine());
        }

        /// <summary>
        /// Before any cloud data exists, this starts a load that ends by raising the save flag.
        /// Otherwise it only raises the flag, and PollSaveCoroutine performs the upload later. In
        /// both cases the base local save runs straight away.
        /// </summary>
        public override void Save()
        {
            lock (m_lock)
            {
                if (m_data == null)
                {
                    StartCoroutine(LoadAndThenSaveCoroutine());
                }
                else
                {
                    // Written to the field directly because the lock is already held here; the
                    // ShouldSave property would take the same lock again.
                    m_shouldSave = true;
                }
            }

            base.Save();
        }

        public override void DeleteAll()
        {
            lock (m_lock)
            {
                if (m_data != null)
                {
                    // Clears the cloud copy and stamps it as modified now, so a later
                    // reconciliation treats the empty set as the newest data. It does not raise
                    // the save flag.
                    m_data.DataStore.Clear();
                    UpdateLastModifiedTimestamp();
                }
            }

            base.DeleteAll();
        }

        /// <summary>
        /// Once cloud data exists, only its dictionary answers; a missing key returns false without
        /// consulting the base store.
        /// </summary>
        public override bool HasKey(string key)
        {
            lock (m_lock)
            {
                if (m_data != null)
                {
                    return m_data.DataStore.ContainsKey(key);
                }
            }
            return base.HasKey(key);
        }

        /// <summary>
        /// Returns the cloud value when the key exists, and otherwise falls back to the base store.
        /// This includes the case where m_data exists but lacks the key.
        /// </summary>
        public override string GetString(string key)
        {
            lock (m_lock)
            {
                if (m_data != null)
                {
                    if (m_data.DataStore.ContainsKey(key))
                    {
                        return m_data.DataStore[key];
                    }
                }
            }
            return base.GetString(key);
        }

        /// <summary>
        /// Writes to the cloud copy and updates its modified time, then always writes the same
        /// value to the local store through the base. This keeps the two in step for the next
        /// reconciliation.
        /// </summary>
        public override void SetString(string key, string stringValue)
        {
            lock (m_lock)
            {
                if (m_data != null)
                {
                    if (m_data.DataStore.ContainsKey(key))
                    {
                        m_data.DataStore[key] = stringValue;
                    }
                    else
                    {
                        m_data.DataStore.Add(key, stringValue);
                    }

                    UpdateLastModifiedTimestamp();
                }
            }

            base.SetString(key, stringValue);
        }

        /// <summary>
        /// Reads the stored string and parses it with the invariant culture. For example, "42"
        /// returns 42, while a missing key, an empty string or "4.2" falls through to base.GetInt.
        /// </summary>
        public override int GetInt(string key)
        {
            lock (m_lock)
            {
                if (m_data != null)
                {
                    if (m_data.DataStore.ContainsKey(key))
                    {
                        string theString = m_data.DataStore[key];
                        if (!String.IsNullOrEmpty(theString))
                        {
                            int result = 0;
                            if (int.TryParse(theString, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                            {
                                return result;
                            }
                        }
                    }
                }
            }
            return base.GetInt(key);
        }

        /// <summary>
        /// Stores the integer as an invariant-culture string, so -5 becomes "-5", which GetInt can
        /// parse back the same way on any device locale.
        /// </summary>
        public override void SetInt(string key, int intValue)
        {
            lock (m_lock)
            {
                if (m_data != null)
                {
                    string theString = intValue.ToString(CultureInfo.InvariantCulture);
                    if (m_data.DataStore.ContainsKey(key))
                    {
                        m_data.DataStore[key] = theString;
                    }
                    else
                    {
                        m_data.DataStore.Add(key, theString);
                    }

                    UpdateLastModifiedTimestamp();
                }
            }

            base.SetInt(key, intValue);
        }

        #endregion

        #region Setup and Authentication

        /// <summary>
        /// Wait for game to load
        /// </summary>
        IEnumerator WaitForGameDataAndGetTimeoutSettings()
        {
            // Pauses one second before polling the settings singleton, then checks it each frame
            // until it is ready.
            yield return new WaitForSeconds(1.00f);

            while (SingletonManager.IsReadyFromInterface<IPlayerPrefsSettingData>() == false)
            {
                yield return null;
            }

            IPlayerPrefsSettingData settingData = SingletonManager.GetFromInterface<IPlayerPrefsSettingData>();

            // Only a positive setting replaces the default. For example, a value of 0 keeps the
            // interval at 30 seconds, and 10 sets it to 10.
            if (settingData.SaveWaitIntervalBetweenSyncInSeconds > 0.0f)
            {
                m_waitIntervalBetweenSyncInSeconds = settingData.SaveWaitIntervalBetweenSyncInSeconds;
            }

            Logging.Log("AzureCloudPlayerPrefsProvider: m_waitIntervalBetweenSyncInSeconds = " + m_waitIntervalBetweenSyncInSeconds);

            // When this is false, LoadCoroutine skips the download and the poll loop is never
            // started, so uploads never happen.
            m_isCloudSaveEnabled = settingData.IsCloudSaveEnabled;

            Logging.Log("AzureCloudPlayerPrefsProvider: m_isCloudSaveEnabled = " + m_isCloudSaveEnabled);
        }

        #endregion

        #region Loading and Downloading

        /// <summary>
        /// state shared between the main thread and a worker thread
        /// that downloads or uploads the cloud data
        /// </summary>
        private class CloudThreadParameter
        {
            #region Fields

            /// <summary>
            /// Set by the worker thread before it signals the event. The coroutine reads it only
            /// after WaitOne(0) has returned true.
            /// </summary>
            private bool m_succeeded;
            private PlayerPrefs.Providers.Data.CloudData m_cloudData;
            /// <summary>
            /// Created unsignalled, and set once in the worker's finally block, so the waiting
            /// coroutine always wakes even if the worker throws.
            /// </summary>
            private ManualResetEvent m_event = new ManualResetEvent(false);

            #endregion

            #region Properties

            public bool Succeeded
            {
                get { return m_succeeded; }
                set { m_succeeded = value; }
            }

            public ManualResetEvent FinishedEvent
            {
                get { return m_event; }
                set { m_event = value; }
            }

            public PlayerPrefs.Providers.Data.CloudData CloudData
            {
                get { return m_cloudData; }
                set { m_cloudData = value; }
            }

            #endregion
        }

        /// <summary>
        /// Load on start up from Cloud
        /// </summary>
        IEnumerator LoadCoroutine()
        {
            // The dependencies are awaited in order: networking, then application settings, then
            // the settings data that supplies the interval and the cloud-enabled flag. WaitingFor
            // records which one is pending.
            m_isLoading = true;

            WaitingFor.SetIsWaitingFor<SetupNetworking>();

            while (SingletonManager.IsReady<SetupNetworking>() == false)
            {
                yield return null;
            }

            WaitingFor.SetIsWaitingFor<ApplicationSettingsBehaviour>();

            while (SingletonManager.IsReady <ApplicationSettingsBehaviour>() == false)
            {
                yield return null;
            }

            WaitingFor.SetIsWaitingFor<IPlayerPrefsSettingData>();
            yield return StartCoroutine(WaitForGameDataAndGetTimeoutSettings());

            WaitingFor.SetIsWaitingFor<AzureCloudPlayerPrefsProvider>();

            ApplicationSettingsBehaviour applicationSettingsBehaviour = SingletonManager.Get<ApplicationSettingsBehaviour>();
            // These values are copied here, after settings are ready, because the worker threads
            // read them through the properties when they build requests.
            m_currentFriendlyProfileName = applicationSettingsBehaviour.ApplicationSettings.friendlyProfileName;
            m_currentProfileType = applicationSettingsBehaviour.ApplicationSettings.profileType;
            m_currentResolution = applicationSettingsBehaviour.ApplicationSettings.resolution;
            m_gameVersion = applicationSettingsBehaviour.ApplicationSettings.bundleVersion;

            SetupNetworking.GetServerDetails(Servers.Impala); //This should correctly get the relevant SSL certs etc.

            //Note 060, wait until after Setting up networking is completed (which downloads the time of the server), 
            //before using date times 

            bool shouldSetIsReady = true;

            // The cloud download happens only when networking is ready and cloud save is enabled.
            // Otherwise the local preferences seed a fresh data set.
            if ((SetupNetworking.IsNetworkReady == true) && (m_isCloudSaveEnabled == true))
            {
                CloudThreadParameter cloudThreadParameter = new CloudThreadParameter();
                cloudThreadParameter.Succeeded = false;
                // Passing the current m_data means that, if the worker fails, the parameter still
                // holds the previous copy. Because Succeeded stays false, though, m_data is left
                // unchanged.
                cloudThreadParameter.CloudData = m_data; //preload the existing data
                Thread workerThread = new Thread(DownloadThread);
                workerThread.Start(cloudThreadParameter);

                //wait for thread to finish
                //to get around the main thread blocking while waiting for the lock
                //we can use a manual reset event and wait a max of 0 seconds
                //so instead of blocking it will return if the event isn't free
                while (cloudThreadParameter.FinishedEvent.WaitOne(0) == false)
                {
                    yield return null;
                }

                // A successful result with no data means the server has no save yet, so the local
                // preferences are copied into new data. Real data is adopted and then reconciled
                // with the local store.
                if (cloudThreadParameter.Succeeded == true)
                {
                    if (cloudThreadParameter.CloudData == null)
                    {
                        m_data = CreateNewData(true);
                    }
                    else
                    {
                        m_data = cloudThreadParameter.CloudData;
                        // A failed reconciliation, such as a cloud save from a newer game version,
                        // leaves IsReady unset and the poll loop unstarted, so no upload can
                        // overwrite that save.
                        if (ReconcileCloudAndLocal() == false)
                        {
                            shouldSetIsReady = false;
                        }
                    }

                }
                else
                {
                    // After a failed download, m_data keeps whatever it held before, possibly
                    // null, and IsReady is still set below. The accessors then use the local
                    // store.
                    Logging.LogError("AzureCloudPlayerPrefsProvider: LoadCoroutine: Failed to download");
                }
            }
            else
            {
                Logging.LogWarning("AzureCloudPlayerPrefsProvider: Download: Skipping PlayerPrefs from cloud since networking is disabled (and using local PlayerPrefs as default data)");
                if (m_data == null)
                {
                    m_data = CreateNewData(true);
                }
            }

            // Loading is marked finished before IsReady is set, so a Save arriving afterwards can
            // start a new load through LoadAndThenSaveCoroutine.
            m_isLoading = false;

            if (shouldSetIsReady == true)
            {
                if ((m_isCloudSaveEnabled == true) 
                    && (m_savePollingStarted == false))
                {
                    StartCoroutine(PollSaveCoroutine());
                    m_savePollingStarted = true;
                }

                IsReady = true;
            }
        }

        /// <summary>
        /// Runs on a separate thread. The finally block guarantees the event is set, so
        /// LoadCoroutine's wait loop always ends.
        /// </summary>
        void DownloadThread(System.Object parameter)
        {
            CloudThreadParameter cloudThreadParameter = (CloudThreadParameter)parameter;

            try
            {
                cloudThreadParameter.Succeeded = false;

                //download data from the cloud, and store it in the thread parameter
                LoadPlayerPrefsFromAzure(cloudThreadParameter);
            }
            catch (Exception exception)
            {
                Logging.LogError("AzureCloudPlayerPrefsProvider: Download: Failed to download data: " + exception.ToString());
            }
            finally
            {
                //indicate we've finished
                cloudThreadParameter.FinishedEvent.Set();
            }
        }

        #endregion

        #region Saving and Uploading

        /// <summary>
        /// if ShouldSave is true perform an upload
        /// </summary>
        IEnumerator PollSaveCoroutine()
        {
            // Waits for the same readiness as loading and for this provider's own IsReady before
            // the first upload check.
            while (SingletonManager.Get<SetupNetworking>().IsReady == false)
            {
                yield return null;
            }

            while (SingletonManager.Get<ApplicationSettingsBehaviour>().IsReady == false)
            {
                yield return null;
            }

            while (IsReady == false)
            {
                yield return null;
            }

            while (true)
            {
                //intentionally not yield return null 
                //because we don't want to do this every frame because it will be very slow
                yield return new WaitForSeconds(1.0f);

                // Each one-second tick skips the upload unless a save is pending, the network is
                // ready, data exists and the interval has passed since the last attempt.
                if (ShouldSave == false)
                {
                    continue;
                }

                if (SetupNetworking.IsNetworkReady == false)
                {
                    continue;
                }

                if (m_data== null)
                {
                    continue;
                }

                float currentTimeInSeconds = Time.time;
                float durationInSeconds = currentTimeInSeconds - m_lastSyncInSeconds;
                // With the default 30-second interval and a last attempt at Time.time 100, a tick
                // at 120 is skipped and the first tick at or after 130 uploads.
                if (durationInSeconds < m_waitIntervalBetweenSyncInSeconds)
                {
                    continue;
                }

                // The timer is reset when the attempt starts, so a failed upload also waits a full
                // interval before it retries.
                m_lastSyncInSeconds = currentTimeInSeconds;

                // The flag is cleared before the upload starts, so any Save made during the upload
                // raises it again and triggers another upload later.
                ShouldSave = false;

                // Set on the main thread before the worker serialises m_data.
                // ReconcileCloudAndLocal later compares this version against the running game.
                m_data.GameVersionUsedForSave = GameVersion; //Store the game version in the data as a sanity check

                CloudThreadParameter cloudThreadParameter = new CloudThreadParameter();
                cloudThreadParameter.Succeeded = false;
                Thread workerThread = new Thread(UploadThread);
                workerThread.Start(cloudThreadParameter);

                //wait for thread to finish
                //to get around the main thread blocking while waiting for the lock
                //we can use a manual reset event and wait a max of 0 seconds
                //so instead of blocking it will return if the event isn't free
                while (cloudThreadParameter.FinishedEvent.WaitOne(0) == false)
                {
                    yield return null;
                }

                // Failure re-raises the flag, so the same data is retried after the next interval.
                if (cloudThreadParameter.Succeeded == false)
                {
                    Logging.LogError("AzureCloudPlayerPrefsProvider: PollSaveCoroutine: Failed to save");
                    ShouldSave = true;
                }
            }
        }

        /// <summary>
        /// Serialise m_data to JSON.
        /// Upload to Cloud storage
        /// </summary>
        void UploadThread(System.Object parameter)
        {
            // Runs on a separate thread. Any path that returns early or throws leaves Succeeded
            // false, which makes the poll loop retry.
            CloudThreadParameter cloudThreadParameter = (CloudThreadParameter)parameter;

            try
            {
                if (m_data == null)
                {
                    Logging.LogError("AzureCloudPlayerPrefsProvider: Upload: m_data == null");
                    return;
                }

                UTF8Encoding utf8Encoder = new UTF8Encoding();

                string toBase64;

                string jsonData;
                // Serialisation holds the lock because the main thread may be changing DataStore
                // at the same time through SetString or SetInt.
                lock (m_lock)
                {
                    jsonData = JSONSerialiserAlternative.AsString(m_data);
                }

                // The JSON is UTF-8 encoded and then Base64 encoded. The download path reverses
                // these steps for inline data.
                toBase64 = System.Convert.ToBase64String(utf8Encoder.GetBytes(jsonData));

                bool savedSuccessfully = SavePlayerPrefsToAzure(toBase64);

                if (savedSuccessfully == false)
                {
                    DebugNotifications.AddNotification("Error: Failed to save to cloud", TimeSpan.FromSeconds(15.0f));
                }
                else
                {
                    // Only a true result from SavePlayerPrefsToAzure marks success, so a missing
                    // response, a mismatched request id or an unsaved result all count as
                    // failures.
                    cloudThreadParameter.Succeeded = true; //only allow us to pass the iteration if we have saved successfully
                }

            }
            catch (Exception exception)
            {
                Logging.LogError("AzureCloudPlayerPrefsProvider: Upload: Failed to upload data: " + exception.ToString());
            }
            finally
            {
                //mark the thread as finished
                cloudThreadParameter.FinishedEvent.Set();
            }
        }

        
        /// <summary>
        /// save if we haven't loaded yet, but then start
        /// loading so that the data will be available
        /// this way we shouldn't overwrite progress
        /// and if we do, it should only be by the time taken to download&upload
        /// which will have worked around it being overwritten by another download
        /// </summary>
        IEnumerator LoadAndThenSaveCoroutine()
        {
            // Reloads from the cloud only when no load is running and cloud save is enabled. In
            // every case it then raises the save flag, which the poll loop acts on once data
            // exists.
            if ((m_isLoading == false) && (m_isCloudSaveEnabled == true))
            {
                //load the latest from the cloud
                yield return StartCoroutine(LoadCoroutine());
            }

            ShouldSave = true;
        }

        #endregion

        #region Cloud Checking

        /// <summary>
        /// Runs on the download worker thread. It fills cloudThreadParameter with the downloaded
        /// data and success flag and never throws, because exceptions are caught and clear both
        /// fields.
        /// </summary>
        void LoadPlayerPrefsFromAzure(CloudThreadParameter cloudThreadParameter)
        {
            try
            {
                cloudThreadParameter.Succeeded = false;
                //this will return the relevant server address and port
                StaticRequestDetails serverDetails = SetupNetworking.GetServerDetails(m_server);

                if (serverDetails == null)
                {
                    Logging.LogError("AzureCloudPlayerPrefsProvider: LoadPlayerPrefsFromAzure: serverDetails == null");
                    return;
                }

                PlayerPrefs.Providers.Data.AzureCloudPlayerPrefsRequestBuilder requestBuilder = new PlayerPrefs.Providers.Data.AzureCloudPlayerPrefsRequestBuilder
                {
                    StaticRequestDetails = serverDetails
                };

                string relativePath = requestBuilder.UrlForGet(); //used to append to the base url of the server

                RequestDetails requestDetails = new RequestDetails()
                {
                    ContentType = ContentType.JSON,
                    SendClientCertificate = false,
                    Compress = true,
                    Encrypt = true
                };

                // The server certificate is checked only for https servers, using that server's
                // SSL protocol. Plain http sends without any certificate check.
                if (serverDetails.Protocol == Protocol.https)
                {
                    requestDetails.ValidateServerCertificate = ValidateServerCertificate.Check;
                    requestDetails.SslProtocol = serverDetails.ServerProtocol;
                }
                else
                {
                    requestDetails.ValidateServerCertificate = ValidateServerCertificate.None;
                }

                UTF8Encoding utf8Encoder = new UTF8Encoding();

                // The RequestId is a Base64 encoding of the local time string. The response must
                // echo it exactly before any of the response is trusted.
                PlayerPrefs.Providers.Data.AzureGetSaveGameServiceRequestContent request = new PlayerPrefs.Providers.Data.AzureGetSaveGameServiceRequestContent()
                {
                    RequestId = System.Convert.ToBase64String(utf8Encoder.GetBytes(System.DateTime.Now.ToString())), //Note 060
                    SessionId = TelemetryManager.SessionId,
                    DeviceId = TelemetryManager.DeviceId,
                    ProfileFriendlyName = CurrentProfileFriendlyName,
                    ProfileType = CurrentProfileType,
                    Resolution = CurrentResolution,

                    SysInfo = SysInfo,
                    DevicePlatform = DevicePlatform,
                    FacebookId = FacebookId,
                    TwitterId = TwitterId,
                    GooglePlusId = GooglePlusId,
                    GameCenterId = GameCenterId,
                    GameCircleId = GameCircleId,
                };

                //default data if there's a problem
                cloudThreadParameter.Succeeded = false;

                PlayerPrefs.Providers.Data.AzureGetSaveGameServiceRequestResponse response = RESTfulApi.GetItem<PlayerPrefs.Providers.Data.AzureGetSaveGameServiceRequestResponse, PlayerPrefs.Providers.Data.AzureGetSaveGameServiceRequestContent>(HttpVerb.POST, relativePath, request, requestDetails);

                if (response == null)
                {
                    Logging.LogError("AzureCloudPlayerPrefsProvider: Download: Did not receive a response from server.");
                    return;
                }

                // An empty or mismatched echoed RequestId leaves Succeeded false, so none of the
                // response's data or UserId is used.
                if (String.IsNullOrEmpty(response.RequestId) == true)
                {
                    Logging.LogError("AzureCloudPlayerPrefsProvider: Download: Did not receive a RequestId back from server. Not trusting this response.");
                }
                else if (String.Compare(response.RequestId, request.RequestId) != 0)
                {
                    Logging.LogError("AzureCloudPlayerPrefsProvider: Download: Received a different RequestId back from server than the one we sent. Not trusting this response.");
                }
                else if (string.IsNullOrEmpty(response.Data) == false)
                {
                    // Inline data is Base64 encoded UTF-8 JSON, the reverse of the encoding in
                    // UploadThread. Success depends on the parse giving a non-null object.
                    UserId = response.UserId; //handled changed user Id by receiving UserId from response

                    string gotPacket = response.Data;

                    string jsonData = utf8Encoder.GetString(System.Convert.FromBase64String(gotPacket));

                    cloudThreadParameter.CloudData = JSONSerialiserAlternative.Parse<PlayerPrefs.Providers.Data.CloudData>(jsonData);

                    //update our copy when we received it earlier
                    LastDownloaded = DateTime.UtcNow;

                    cloudThreadParameter.Succeeded = cloudThreadParameter.CloudData != null;
                }
                else if (string.IsNullOrEmpty(response.FileUrl) == false)
                {
                    //see Note 085: SSL cert bug
                    //warn if there's any discreptency for future maintainers
                    UserId = response.UserId; //handled changed user Id by receiving UserId from response

                    //NOTE ON TIME: the signed download url has an expiry based on the server's time,
                    //so the date header is made from the server time rather than the local computer time,
                    //otherwise the signature may not match if the two clocks differ.
                    string headerDateNow = SetupNetworking.ServerTimeFormattedForHttpHeader;
                    // The Base64 copy of the URL is only compared against the plain URL, and a
                    // difference is logged. The download itself still uses response.FileUrl.
                    if (string.IsNullOrEmpty(response.FileUrlBase64) == false)
                    {
                        string decodedUrl = utf8Encoder.GetString(System.Convert.FromBase64String(response.FileUrlBase64));
                        if (String.Compare(decodedUrl, response.FileUrl) != 0)
                        {
                            Logging.LogError("AzureCloudPlayerPrefsProvider: Download: Decoded url and original url are different.");
                        }
                    }   

                    Uri gotUri = new Uri(response.FileUrl);

                    // Besides the server-time date, the request sets the host header from the file
                    // URL and asks for JSON with gzip encoding.
                    Dictionary<string, string> headers = new Dictionary<string, string>
                    {
                        //Date header made using server time instead,
                        { "date", headerDateNow},

                        { "content-type", "application/json" },
                        { "accept-encoding", "gzip" },
                        { "host", gotUri.Host },
                    };

                    // This request always validates the server certificate, unlike the main
                    // request, which checks it only for https servers.
                    RequestDetails bestRequestDetails = new RequestDetails()
                    {
                        Headers = headers,
                        SendClientCertificate = false,
                        ValidateServerCertificate = ValidateServerCertificate.Check,
                        SslProtocol = serverDetails.ServerProtocol,
                        ContentType = ContentType.JSON,
                        Compress = true,
                        Encrypt = true
                    };

                    cloudThreadParameter.CloudData = RESTfulApi.GetItem<PlayerPrefs.Providers.Data.CloudData>(response.FileUrl, bestRequestDetails);

                    LastDownloaded = DateTime.UtcNow;
                    cloudThreadParameter.Succeeded = cloudThreadParameter.CloudData != null;
                }
                else if (String.IsNullOrEmpty(response.Data) == true)
                {
                    // An accepted response with neither inline data nor a file URL counts as
                    // success with null data. LoadCoroutine treats that as having no cloud save
                    // and creates new data from the local preferences.
                    UserId = response.UserId; //handled changed user Id by receiving UserId from response

                    cloudThreadParameter.CloudData = null;
                    cloudThreadParameter.Succeeded = true;
                }
                else //should never be here, but in the event of failure we will not set succeeded
                {
                    Logging.LogError("AzureCloudPlayerPrefsProvider: Download: Received invalid data back from server. Not trusting this response.");
                }
            }
            catch (Exception exception)
            {
                Logging.LogError("AzureCloudPlayerPrefsProvider: Download: caught exception " + exception);

                if (cloudThreadParameter != null)
                {
                    cloudThreadParameter.Succeeded = false;
                    cloudThreadParameter.CloudData = null;
                }
            }
        }

        /// <summary>
        /// Runs on the upload worker thread and returns true only when the response echoes the
        /// request id and reports HasSaved. Any exception returns false.
        /// </summary>
        bool SavePlayerPrefsToAzure(string saveGameData)
        {
            try
            {
                Logging.Log("AzureCloudPlayerPrefsProvider: SavePlayerPrefsToAzure: Started");

                StaticRequestDetails serverDetails = SetupNetworking.GetServerDetails(m_server);

                if (serverDetails == null)
                {
                    Logging.LogError("AzureCloudPlayerPrefsProvider: SavePlayerPrefsToAzure: serverDetails == null");
                    return false;
                }

                PlayerPrefs.Providers.Data.AzureCloudPlayerPrefsRequestBuilder requestBuilder = new PlayerPrefs.Providers.Data.AzureCloudPlayerPrefsRequestBuilder
                {
                    StaticRequestDetails = serverDetails
                };

                string relativePath = requestBuilder.UrlForPut();

                RequestDetails requestDetails = new RequestDetails()
                {
                    ContentType = ContentType.JSON,
                    SendClientCertificate = false,
                    Compress = true,
                    Encrypt = true
                };

                if (serverDetails.Protocol == Protocol.https)
                {
                    requestDetails.ValidateServerCertificate = ValidateServerCertificate.Check;
                    requestDetails.SslProtocol = serverDetails.ServerProtocol;
                }
                else
                {
                    requestDetails.ValidateServerCertificate = ValidateServerCertificate.None;
                }

               
                UTF8Encoding utf8Encoder = new UTF8Encoding();

                // Unlike the download request, this one carries the known UserId and the Base64
                // save data, but no device platform.
                PlayerPrefs.Providers.Data.AzurePutSaveGameServiceRequestContent request = new PlayerPrefs.Providers.Data.AzurePutSaveGameServiceRequestContent()
                {
                    RequestId = System.Convert.ToBase64String(utf8Encoder.GetBytes(System.DateTime.Now.ToString())), //Note 060
                    SessionId = TelemetryManager.SessionId,
                    DeviceId = TelemetryManager.DeviceId,
                    ProfileFriendlyName = CurrentProfileFriendlyName,
                    ProfileType = CurrentProfileType,
                    Resolution = CurrentResolution,

                    SysInfo = SysInfo,
                    FacebookId = FacebookId,
                    TwitterId = TwitterId,
                    GooglePlusId = GooglePlusId,
                    GameCenterId = GameCenterId,
                    GameCircleId = GameCircleId,
                    UserId = UserId,
                    SaveData = saveGameData
                };

                // This flag records an empty or mismatched echoed RequestId. When it is set, the
                // response's UserId is ignored and the upload is reported as failed.
                bool hasReceivedDifferentIds = false;

                PlayerPrefs.Providers.Data.AzurePutSaveGameServiceRequestResponse response = RESTfulApi.GetItem<PlayerPrefs.Providers.Data.AzurePutSaveGameServiceRequestResponse, PlayerPrefs.Providers.Data.AzurePutSaveGameServiceRequestContent>(HttpVerb.POST, relativePath, request, requestDetails);

                if (response == null)
                {
                    Logging.LogError("AzureCloudPlayerPrefsProvider: Upload: Did not receive a response from server.");
                    return false;
                }

                if (String.IsNullOrEmpty(response.RequestId) == true)
                {
                    hasReceivedDifferentIds = true;
                    Logging.LogError("AzureCloudPlayerPrefsProvider: Upload: Did not receive a RequestId back from server. Not trusting this response.");
                }
                else if (String.Compare(response.RequestId, request.RequestId) != 0)
                {
                    hasReceivedDifferentIds = true;
                    Logging.LogError("AzureCloudPlayerPrefsProvider: Upload: Received a different RequestId back from server than the one we sent. Not trusting this response.");
                }

                //we've received a new server time, update it now
                LastUploaded = DateTime.UtcNow;

                //Update the user Id if necessary
                if ((hasReceivedDifferentIds == false) && (response.UserId != Guid.Empty) && (response.UserId != UserId))
                {
                    Logging.Log("AzureCloudPlayerPrefsProvider: Detected UserId has changed (old = " + UserId + ", new = " + response.UserId + ")");
                    UserId = response.UserId;
                }
                
                if (response.HasSaved == false)
                {
                    Logging.LogWarning("AzureCloudPlayerPrefsProvider: Detected Save game on server has not correctly saved (userid=" + UserId + ")");
                }

                if (response.SavedAsUserId == true)
                {
                    Logging.Log("AzureCloudPlayerPrefsProvider: Detected Save game on server has saved as UserId");
                }
                else
                {
                    Logging.Log("AzureCloudPlayerPrefsProvider: Detected Save game on server has saved as DeviceId");
                }

                if (hasReceivedDifferentIds == true)
                {
                    DebugNotifications.AddNotification("Error: Problem with save to cloud", TimeSpan.FromSeconds(15.0f));
                }
                else
                {
                    DebugNotifications.AddNotification("Cloud Save Game updated for user " + UserId, TimeSpan.FromSeconds(15.0f));
                }
                
                Logging.Log("AzureCloudPlayerPrefsProvider: SavePlayerPrefsToAzure: Finished");

                // The notifications and logs above run first; the result is then false when the
                // ids mismatched or the server did not save.
                if ((hasReceivedDifferentIds == true) || (response.HasSaved == false))
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                Logging.LogError("AzureCloudPlayerPrefsProvider: Upload: caught exception " + exception);
                return false;
            }
            return true;
        }

        #endregion

        #region Data

        /// <summary>
        /// create a new data object, optionally copying the local playerprefs into it
        /// </summary>
        PlayerPrefs.Providers.Data.CloudData CreateNewData(bool copyPlayerPrefs)
        {
            // Both sync times are reset to MinValue because the new data has never been downloaded
            // or uploaded.
            LastDownloaded = DateTime.MinValue;
            LastUploaded = DateTime.MinValue;

            PlayerPrefs.Providers.Data.CloudData cloudData = new PlayerPrefs.Providers.Data.CloudData()
            {
                LastModifiedUTC = DateTime.MinValue, //we don't know what the last modified intentionally so tht any good local saves will trump it
                GameVersionUsedForSave = GameVersion, //the game version used for saving the data (used in case we need to backwards/forwards compatible settings)
                DataStore = new Dictionary<string, string>(),
            };

            if (copyPlayerPrefs == true)
            {
                // The local values are read through base.GetString, so every key listed by
                // RealPlayerPrefsKeys is copied from the local store and not from m_data.
                foreach (string key in RealPlayerPrefsKeys)
                {
                    cloudData.DataStore.Add(key, base.GetString(key));
                }
            }

            return cloudData;
        }

        /// <summary>
        /// Callers that mutate m_data call this while they hold m_lock. It does nothing while there
        /// is no data.
        /// </summary>
        void UpdateLastModifiedTimestamp()
        {
            if (m_data != null)
            {
                m_data.LastModifiedUTC = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// check our locally stored timestamp from the PlayerPrefs
        /// check the data we have
        /// and determine which one is newer
        /// if the server is newer, overwrite the local prefs with it
        /// and if the local is newer, overwrite the server with it
        /// </summary>
        bool ReconcileCloudAndLocal()
        {
            // This returns false without touching either store when there is no data, or when the
            // cloud save came from a newer game version. LoadCoroutine then withholds IsReady.
            if (m_data == null)
            {
                Logging.LogError("AzureCloudPlayerPrefsProvider: ReconcileCloudAndLocal: m_data == null");
                return false;
            }

            lock (m_lock)
            {
                string currentGameVersion = GameVersion;
                //Note: Version check - a save made with a newer game version must not be overwritten
                if (currentGameVersion.StartsWith("0.00"))
                {
                    Logging.Log("AzureCloudPlayerPrefsProvider: Skipping game version check since current game version is " + currentGameVersion);
                }
                else
                { 
                    // A cloud save that records no version is treated as saved with "1.06" for the
                    // comparison.
                    string lastSavedWithVersion = "1.06";
                    if (string.IsNullOrEmpty(m_data.GameVersionUsedForSave) == false)
                    {
                        lastSavedWithVersion = m_data.GameVersionUsedForSave;
                    }

                    //if the current saved version is NEWER

                    if (GameVersionComparer.IsCurrentVersionNewer(lastSavedWithVersion, currentGameVersion) == true)
                    {
                        //fatal error - we should not overwrite the save game with older version
                        Logging.LogError("AzureCloudPlayerPrefsProvider: Detected a fatal error: Cloud save game was saved with a newer game version");
                        // Besides logging, the newer-version case is reported to the telemetry
                        // manager before reconciliation stops.
                        SingletonManager.Get<TelemetryManager>().LogError("AzureCloudPlayerPrefsProvider", "SaveGameVersionNewer");
                        return false;
                    }
                }

                //Note 060: We should not be looking locally at the PlayerPrefs because time may be incorrect on the client device
                //We should instead only see the most recent time we downloaded or uploaded from the timestamps received by the server
                bool isCloudNewer = false;
                if (m_data.LastModifiedUTC != DateTime.MinValue)
                {
                    // The cloud wins only when its modified time is more than one minute later
                    // than the local one. For example, cloud 10:05 against local 10:00 gives 5
                    // minutes and cloud wins, while cloud 10:00:30 against local 10:00 gives 0.5
                    // minutes and local wins.
                    TimeSpan duration = m_data.LastModifiedUTC - RealPlayerPrefsLastModified;
                    float benchmarkMinutes = (float)duration.TotalMinutes;
                    if (benchmarkMinutes > 1.00f)
                    {
                        //the cloud copy was modified more recently than the local one, so overwrite the local
                        isCloudNewer = true;
                        Logging.LogWarning("AzureCloudPlayerPrefsProvider: totalMinutes > 1.0f (" + benchmarkMinutes + ")");
                    }

                    // A local store that has never recorded a modification always loses to a cloud
                    // copy that has a real timestamp, whatever the minute difference.
                    if (RealPlayerPrefsLastModified == DateTime.MinValue)
                    {
                        //here means we have never saved to the local so the data should be returned from Cloud
                        isCloudNewer = true;
                        Logging.LogWarning("AzureCloudPlayerPrefsProvider: RealPlayerPrefsLastModified == DateTime.MinValue");
                    }
                }
                else
                {
                    // Cloud data with a MinValue timestamp, such as data made by CreateNewData,
                    // never counts as newer, so the local preferences win.
                    Logging.LogWarning("AzureCloudPlayerPrefsProvider: m_data.LastModified == DateTime.MinValue");
                }
                
                if (isCloudNewer == true)
                {
                    Logging.Log("AzureCloudPlayerPrefsProvider: ReconcileCloudAndLocal : cloud is newer - overwriting local");

                    // The local store is cleared and then rewritten through the base methods, so
                    // m_data is not touched and its timestamp is kept.
                    base.DeleteAll(); //delete local prefs

                    //update our local prefs
                    foreach (string key in m_data.DataStore.Keys)
                    {
                        base.SetString(key, m_data.DataStore[key]);
                    }
                }
                else
                {
                    Logging.Log("AzureCloudPlayerPrefsProvider: ReconcileCloudAndLocal : local is newer - overwriting cloud");
                    //our local prefs are newer

                    //update our cloud data with the latest data
                    m_data.DataStore.Clear();
                    foreach (string key in RealPlayerPrefsKeys)
                    {
                        m_data.DataStore.Add(key, GetString(key));
                    }

                    // Stamping the rebuilt data as modified now makes it the newest copy. The next
                    // upload sends it, once a save is requested.
                    UpdateLastModifiedTimestamp();
                }
            }
            return true;
        }

        #endregion
    }
}
