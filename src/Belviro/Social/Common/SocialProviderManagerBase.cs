using System.Collections;
using Belviro.Core;
using UnityEngine;

namespace Belviro.Social.Common
{
    using PlayerPrefs = UnityEngine.PlayerPrefs;

    /// <summary>
    /// Social provider manager base.
    /// </summary>
    public abstract class SocialProviderManagerBase<T> : ProviderManager, ISocialProvider
                                                         where T : ProviderBase, ISocialProvider
        {
        #region Abstract properties
        /// <summary>
        /// Player prefs key used to store authentication state in player prefs
        /// </summary>
        public abstract string PlayerPrefsAuthenticationKey { get; }

        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        /// <value>The name of the provider.</value>
        public abstract string ProviderName { get; }
        #endregion
        
        #region Protected/Private fields
        private bool m_hasAuthenticatedBefore;
        private bool m_authenticationComplete;
        private bool m_connectedToNetworking;
        private bool m_shouldCheckNetworking;
        private float m_waitTimeInSeconds = 10f;
        private T m_provider { get { return GetHighestPriorityProvider() as T; } }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Belviro.Social.Common.SocialProviderManagerBase"/> class.
        /// </summary>
        protected SocialProviderManagerBase() : base() {}
        #endregion

        #region Events
        /// <summary>
        /// Event fired when the user info is updated
        /// It can reference the local user of a friend.
        /// If it references the local user, parameter is set to true. If it references a friend, the parameter is set to false.
        /// </summary>
        public event OnUserInfoUpdatedHandler OnUserInfoUpdated;

        /// <summary>
        /// Event fired when the profile infos are updated
        /// </summary>
        public event OnProfilesUpdatedHandler OnProfilesUpdated;

        /// <summary>
        /// Important! This is fired before <see cref="Belviro.Social.Common.ISocialProvider.OnUserInfoUpdated"/>.
        /// It is the end event of the full login <see cref="Belviro.Social.Common.ISocialProvider.Login"/>.
        /// It indicates if login failed or succeeded. Check for this event if your flow depends on the Login callback.
        /// </summary>
        public event OnAuthenticateCompleteHandler OnAuthenticateComplete;
        #endregion

        #region Protected properties
        /// <summary>
        /// Gets a value indicating whether this <see cref="Belviro.Social.Common.SocialProviderManagerBase"/> should automatically login.
        /// </summary>
        /// <value><c>true</c> if should automatically login; otherwise, <c>false</c>.</value>
        protected virtual bool ShouldAutoLogin { get { return false; } }
        #endregion

        #region ISocialProvider implementation

        /// <summary>
        /// Gets a value indicating whether the provider is initialised.
        /// </summary>
        /// <value><c>true</c> if is initialised; otherwise, <c>false</c>.</value>
        public bool IsInitialised
        {
            get
            {
                if(m_provider == null)
                    return false;
                
                return m_provider.IsInitialised;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this manager is ready, which happens when the authentication process is completed
        /// The most common case would be when the user tried to authenticates, but does not have connectivty, so the process never finishes.
        /// </summary>
        /// <value><c>true</c> if is authentication complete; otherwise, <c>false</c>.</value>
        public bool IsAuthenticationComplete { get { return m_authenticationComplete; } }

        /// <summary>
        /// Gets a value indicating whether this user is logged in or not
        /// </summary>
        /// <value><c>true</c> if is logged in; otherwise, <c>false</c>.</value>
        public bool IsLoggedIn
        {
            get
            {
                if (m_provider == null)
                    return false;
                
                return m_provider.IsLoggedIn;
            }
        }

        /// <summary>
        /// Gets the user identifier.
        /// </summary>
        /// <value>The user identifier.</value>
        public string UserId
        {
            get
            {
                if (m_provider == null)
                    return string.Empty;
                
                return m_provider.UserId;
            }
        }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username
        {
            get
            {
                if (m_provider == null)
                    return string.Empty;
                
                return m_provider.Username;
            }
        }
        #endregion

        #region Protected properties
        /// <summary>
        /// Gets the provider.
        /// </summary>
        /// <value>The provider.</value>
        protected T Provider { get { return m_provider; } }
        #endregion
        
        #region MonoBehaviour messages
        /// <summary>
        /// Coroutine wait for game data before initialisation.
        /// </summary>
        public override IEnumerator CoroutineInitialise()
        {
            // Wait until singletons are ready
            WaitingFor.SetIsWaitingFor<ApplicationSettingsBehaviour>();
            while (!SingletonManager.IsReady<ApplicationSettingsBehaviour>()) { yield return null; }

            WaitingFor.SetIsWaitingFor<SetupNetworking>();
            while (!SingletonManager.IsReady<SetupNetworking>()) { yield return null; }

            WaitingFor.SetIsWaitingFor<ISocialSettingData>();
            while (!SingletonManager.IsReadyFromInterface<ISocialSettingData>()) { yield return null; }

            WaitingFor.SetIsWaitingFor<SocialProviderBase>();
            Initialise();
            
            bool attemptingAutoLogin = false;
            if(m_provider != null)
            {
                m_provider.OnUserInfoUpdated += m_provider_OnUserInfoUpdated;
                m_provider.OnProfilesUpdated += m_provider_OnProfilesUpdated;
                while (!IsInitialised) { yield return null; }

                if(m_provider.IsLoggedIn)
                {
                    Logging.Log(ProviderName + ": Already authenticated");
                    attemptingAutoLogin = true;
                    Login(delegate(bool success)
                    {
                        m_authenticationComplete = true;
                        attemptingAutoLogin = false;
                    });
                }
                else if(ShouldAutoLogin)
                {
                    Logging.Log(ProviderName + ": Automatic authentication (ShouldAutoLogin)");
                    attemptingAutoLogin = true;
                    Login(delegate(bool success)
                    {
                        m_authenticationComplete = true;
                        attemptingAutoLogin = false;
                    });
                }
                else if(PlayerPrefs.HasKey(PlayerPrefsAuthenticationKey)) // If already authenticated, then try to authenticate again
                {
                    m_hasAuthenticatedBefore = PlayerPrefs.GetInt(PlayerPrefsAuthenticationKey) == 1;
                    if(m_hasAuthenticatedBefore)
                    {
                        Logging.Log(ProviderName + ": Automatic authentication");
                        attemptingAutoLogin = true;
                        Login(delegate(bool success)
                        {
                            m_authenticationComplete = true;
                            attemptingAutoLogin = false;
                        });
                    }
                }
                else
                {
                    // Basic initialisation
                    PlayerPrefs.SetInt(PlayerPrefsAuthenticationKey, 0);
                    PlayerPrefs.Save();
                }

                if(!m_connectedToNetworking)
                {
                    SetupNetworking networking = SingletonManager.Get<SetupNetworking>();
                    networking.OnConnectionStateChanged += networking_OnConnectionStateChanged;
                    m_connectedToNetworking = true;
                }
            }              

            // Wait for the settings to load so we can get Social timeout setting
            WaitingFor.SetIsWaitingFor<ISocialSettingData>();
            yield return StartCoroutine(WaitForGameDataAndGetTimeoutSettings());

            WaitingFor.SetIsWaitingFor<T>();
            float startTime = Time.time;
            while(attemptingAutoLogin)
            {
                yield return null;
                float elapsed = Time.time - startTime;
                if (elapsed > m_waitTimeInSeconds)
                {
                    Logging.LogError(ProviderName + ": Timed out waiting for login");
                    break;
                }
            }
            
            IsReady = true;
            yield return null;
        }

        /// <summary>
        /// Waits until application game data is loaded before getting the Social login timeout setting.
        /// </summary>
        private IEnumerator WaitForGameDataAndGetTimeoutSettings()
        {
            yield return new WaitForSeconds(1.0f); // let's wait a little bit before doing this, FB needs to load
            while (!SingletonManager.IsReadyFromInterface<ISocialSettingData>())
                yield return null;

            ISocialSettingData settingData = SingletonManager.GetFromInterface<ISocialSettingData>();
            if (settingData.SocialLoginWaitTimeInSeconds > 0f)
                m_waitTimeInSeconds = settingData.SocialLoginWaitTimeInSeconds;

            Logging.Log("SocialProviderManagerBase: m_waitTimeInSeconds = " + m_waitTimeInSeconds);
        }

        protected override void OnDestroy()
        {
            if(m_connectedToNetworking)
            {
                SetupNetworking networking = SingletonManager.Get<SetupNetworking>();
                if (networking != null)
                {
                    networking.OnConnectionStateChanged -= networking_OnConnectionStateChanged;
                }
                m_connectedToNetworking = false;
            }
            base.OnDestroy();
        }
		#endregion

        #region ISocialProvider methods
        /// <summary>
        /// Login with the specified callback.
        /// Note that <see cref="Belviro.Social.Common.SocialProviderDelegate"/> will receive a false result if success requires:
        /// connectivity and there is no connectivity.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void Login(SocialProviderDelegate callback)
        {
            Logging.Log(ProviderName + ": Login");

            if(m_shouldCheckNetworking)
            {
                if(!SetupNetworking.IsNetworkReady)
                {
                    Logging.LogError(ProviderName + ": Cannot log in since networking is not available.");
                    if (callback != null)
                        callback(false);
                    return;
                }
            }
            
            if(m_provider != null)
            {
                m_provider.Login(delegate(bool success)
                {
                    m_authenticationComplete = success;
                    PlayerPrefs.SetInt(PlayerPrefsAuthenticationKey, success ? 1 : 0);
                    PlayerPrefs.Save();
                    FireOnAuthenticateComplete(success);
                    if (callback != null)
                        callback(success);
                });
            }
            else
            {
                Logging.LogError(ProviderName + ": Login:  Provider is null");
                PlayerPrefs.SetInt(PlayerPrefsAuthenticationKey, 0);
                PlayerPrefs.Save();
                if (callback != null)
                    callback(false);
            }
        }

        public void Logout()
        {
            PlayerPrefs.SetInt(PlayerPrefsAuthenticationKey, 0);
            PlayerPrefs.Save();

            if(m_provider != null)
            {
                m_provider.Logout();
            }
            else
            {
                Logging.LogError(ProviderName + ": Logout:  Provider is null");
            }
        }

        public bool RefreshInfo(SocialProviderDelegate callback)
        {
            if(m_provider != null)
                return m_provider.RefreshInfo(callback);
            
            return false;
        }

        public bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback)
        {
            if(m_provider != null)
                return m_provider.GetProfilePicFor(userId, callback);
            
            return false;
        }
        #endregion

        #region Private methods
        private void networking_OnConnectionStateChanged(bool hasConnection)
        {
            if(hasConnection)
            {
                if(m_provider != null && m_provider.IsLoggedIn)
                {
                    m_provider.RefreshInfo(null);
                }
            }
        }
        #endregion
 

        #region Event handlers
        /// <summary>
        /// Handles <see cref="Belviro.Social.Common.ISocialProvider.OnUserInfoUpdated"/> event.
        /// </summary>
        /// <param name="userInfo">User info.</param>
        /// <param name="picOnly">If set to <c>true</c> pic only.</param>
        private void m_provider_OnUserInfoUpdated(UserInfo userInfo, bool picOnly)
        {
            FireOnUserInfoUpdated(userInfo, picOnly);
        }

        /// <summary>
        /// Raises the on user info updated event.
        /// </summary>
        /// <param name="userInfo">User info.</param>
        /// <param name="picOnly">If set to <c>true</c> pic only.</param>
        private void FireOnUserInfoUpdated(UserInfo userInfo, bool picOnly)
        {
            var ev = OnUserInfoUpdated;
            if (ev != null)
            {
                ev(userInfo, picOnly);
            }
        }

        /// <summary>
        /// Handles <see cref="Belviro.Social.Common.ISocialProvider.OnProfilesUpdated"/> updated event.
        /// </summary>
        /// <param name="profileInfos">Profile infos.</param>
        private void m_provider_OnProfilesUpdated(System.Collections.Generic.Dictionary<string, UserInfo> profileInfos)
        {
            FireOnProfilesUpdated(profileInfos);
        }

        /// <summary>
        /// Raises the on profiles updated event.
        /// </summary>
        /// <param name="profileInfos">Profile infos.</param>
        private void FireOnProfilesUpdated(System.Collections.Generic.Dictionary<string, UserInfo> profileInfos)
        {
            OnProfilesUpdatedHandler ev = OnProfilesUpdated;
            if (ev != null)
            {
                ev(profileInfos);
            }
        }

        /// <summary>
        /// Raises the on authenticate complete event.
        /// </summary>
        /// <param name="success">If set to <c>true</c> success.</param>
        private void FireOnAuthenticateComplete(bool success)
        {
            if(OnAuthenticateComplete != null)
            {
                OnAuthenticateComplete(success);
            }
        }
        #endregion
    }
}
