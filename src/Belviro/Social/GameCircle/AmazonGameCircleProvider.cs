/*
 * Connects the game's social score layer to the GameCircle service through the AGS client and the
 * Unity Social API. Initialise attaches handlers to the static AGS events once and then starts the
 * client. Login authenticates the GameCircle local user and then requests the local player. That
 * response comes back through an AGS event and is processed a frame later in a coroutine, which
 * fills m_userId, m_userAlias and the player's entry in the shared m_profileInfo dictionary before
 * firing the stored login callback. RefreshInfo merges friends into the same dictionary, and
 * GetProfilePicFor only reads from it.
 */
using Belviro.Core;
using Belviro.Network.Analytics;
using Belviro.Social.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Belviro.Social.GameCircle
{
    using Social = UnityEngine.Social;

    /// <summary>
    /// Carries a user id and avatar URL into GetProfilePicCoroutine, which is started by name and
    /// can therefore take only one object argument.
    /// </summary>
    public class GetProfilePicCoroutineParameters
    {
        public string UserId = null;
        public string ProfilePicUrl = null;
    }

    public class AmazonGameCircleProvider : SocialScoreProviderBase
    {
        /// <summary>
        /// Set once the AGS handlers are attached. It stops repeated Initialise calls from
        /// subscribing twice, which would run each handler twice per event, and it tells OnDestroy
        /// whether there is anything to detach.
        /// </summary>
        private bool m_connectedToAGSClient;
        /// <summary>
        /// Filled only from a valid local-player response and emptied by Logout. An empty value is
        /// what IsLoggedIn and RefreshInfo treat as not logged in.
        /// </summary>
        private string m_userId;
        private string m_userAlias;
        /// <summary>
        /// Kept from Login until the local-player handling ends. OnFinishedLogin invokes it at most
        /// once and then clears it.
        /// </summary>
        private Common.SocialProviderDelegate m_loginCallback;

        public AmazonGameCircleProvider()
        {
 
        }

        protected override string ProviderName
        {
            get { return "AmazonGameCircleProvider"; }
        }

        /// <summary>
        /// Authentication alone is not enough. m_userId is set only after the player request
        /// completes, so this reports false in the gap between a successful Authenticate and the
        /// local-player response.
        /// </summary>
        public override bool IsLoggedIn
        {
            get
            {
                if( GameCircleSocial.Instance.localUser == null )
                {
                    Logging.LogError("AmazonGameCircleProvider: IsLoggedIn: User not authenticated");
                    return false;
                }

                if( string.IsNullOrEmpty(m_userId) )
                {
                    Logging.LogError("AmazonGameCircleProvider: IsLoggedIn: m_userId is empty");
                    return false;
                }

                return true;
            }
        }

        public override string UserId
        {
            get { return m_userId; }
        }

        public override string Username
        {
            get { return m_userAlias; }
        }

        public override void Initialise( CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour.WaitingFor waitingFor )
        {
            Logging.Log("AmazonGameCircleProvider: Initialise");

            base.Initialise(waitingFor);

            ApplicationSettingsBehaviour applicationSettingsBehaviour = SingletonManager.Get<ApplicationSettingsBehaviour>();

            if (!m_connectedToAGSClient)
            {
                AGSClient.ServiceReadyEvent += AGSClient_ServiceReadyEvent;
                AGSClient.ServiceNotReadyEvent += AGSClient_ServiceNotReadyEvent;
                AGSPlayerClient.OnSignedInStateChangedEvent += AGSPlayerClient_OnSignedInStateChangedEvent;
                AGSPlayerClient.RequestLocalPlayerCompleted += AGSPlayerClient_RequestLocalPlayerCompleted;
                AGSPlayerClient.RequestFriendIdsCompleted += AGSPlayerClient_RequestFriendIdsCompleted;
                AGSPlayerClient.RequestBatchFriendsCompleted += AGSPlayerClient_RequestBatchFriendsCompleted;
                m_connectedToAGSClient = true;
            }

            // Routes UnityEngine.Social calls made elsewhere to the GameCircle implementation.
            Social.Active = GameCircleSocial.Instance;

            // The live production profile silences AGS logging, and every other profile logs
            // verbosely.
            if (applicationSettingsBehaviour.ApplicationSettings.friendlyProfileName == ProfileFriendlyName.LiveProduction)
            {
                AGSClient.errorLevel = AmazonLogging.AmazonLoggingLevel.Silent;
            }
            else
            {
                AGSClient.errorLevel = AmazonLogging.AmazonLoggingLevel.Verbose;
            }

            // Runs after the handlers are attached, so any ready or not-ready event raised from
            // here on reaches them.
            AGSClient.Init(true, true, true);

            // Set whether or not the service becomes ready. A failure only shows up later as the
            // error logged in AGSClient_ServiceNotReadyEvent.
            IsInitialised = true;
        }

        /// <summary>
        /// Unity calls this when the component is destroyed. Detaching stops the static AGS events
        /// from invoking handlers on a destroyed provider.
        /// </summary>
        private void OnDestroy()
        {
            if( m_connectedToAGSClient )
            {
                AGSClient.ServiceReadyEvent -= AGSClient_ServiceReadyEvent;
                AGSClient.ServiceNotReadyEvent -= AGSClient_ServiceNotReadyEvent;
                AGSPlayerClient.OnSignedInStateChangedEvent -= AGSPlayerClient_OnSignedInStateChangedEvent;
                AGSPlayerClient.RequestLocalPlayerCompleted -= AGSPlayerClient_RequestLocalPlayerCompleted;
                AGSPlayerClient.RequestFriendIdsCompleted -= AGSPlayerClient_RequestFriendIdsCompleted;
                AGSPlayerClient.RequestBatchFriendsCompleted -= AGSPlayerClient_RequestBatchFriendsCompleted;

                // Clearing the flag lets a later Initialise attach the handlers again.
                m_connectedToAGSClient = false;
            }
        }

        private void AGSClient_ServiceNotReadyEvent(string error)
        {
            Logging.LogError("AmazonGameCircleProvider: Failed to initialise AGSClient: " + (string.IsNullOrEmpty(error) ? "(null)" : error));
        }

        /// <summary>
        /// Popups are enabled only after the service reports ready.
        /// </summary>
        private void AGSClient_ServiceReadyEvent()
        {
            Logging.Log("AmazonGameCircleProvider: AGSClient initalisation ok");

            AGSClient.SetPopUpEnabled(true);
            AGSClient.SetPopUpLocation(GameCirclePopupLocation.BOTTOM_CENTER);
        }

        /// <summary>
        /// Only logs. Friend data reaches m_profileInfo through LoadFriends in RefreshInfo instead.
        /// </summary>
        void AGSPlayerClient_RequestFriendIdsCompleted(AGSRequestFriendIdsResponse obj)
        {
            Logging.Log("AmazonGameCircleProvider: AGSPlayerClient_RequestFriendIdsCompleted");
        }

        /// <summary>
        /// This event is the only route from the RequestLocalPlayer call in OnLoggedIn back to
        /// completing the login.
        /// </summary>
        private void AGSPlayerClient_RequestLocalPlayerCompleted(AGSRequestPlayerResponse obj)
        {
            Logging.Log("AmazonGameCircleProvider: AGSPlayerClient_RequestLocalPlayerCompleted");

            OnLocalPlayerReceived(obj);
        }

        /// <summary>
        /// Only logs. Sign-in changes do not alter m_userId or the stored profiles.
        /// </summary>
        void AGSPlayerClient_OnSignedInStateChangedEvent(bool obj)
        {
            Logging.Log("AmazonGameCircleProvider: AGSPlayerClient_OnSignedInStateChangedEvent");
        }

        void AGSPlayerClient_RequestBatchFriendsCompleted(AGSRequestBatchFriendsResponse obj)
        {
            Logging.Log("AmazonGameCircleProvider: AGSPlayerClient_RequestBatchFriendsCompleted");
        }

        /// <summary>
        /// Calling Login again before the first call finishes replaces the stored callback, so only
        /// the latest caller hears the result. The callback fires only after the local-player
        /// response has been processed, not when Authenticate returns.
        /// </summary>
        public override void Login(Common.SocialProviderDelegate callback)
        {
            Logging.Log("AmazonGameCircleProvider: Login");

            m_loginCallback = callback;

            GameCircleSocial.Instance.localUser.Authenticate((result) => 
                { 
                    OnLoggedIn(result); 
                });
        }

        public override void ShowAchievementsUI()
        {
            Logging.Log("AmazonGameCircleProvider: ShowAchievementsUI");

            // IsLoggedIn logs its own error before this one, so a failed check produces two log
            // lines.
            if( !IsLoggedIn )
            {
                Logging.LogError("AmazonGameCircleProvider: ShowAchievementsUI: User needs to be authenticated first");
                return;
            }

            GameCircleSocial.Instance.ShowAchievementsUI();
        }

        public override void ShowLeaderboardUI(string currentContext)
        {
            Logging.Log("AmazonGameCircleProvider: ShowLeaderboardUI");

            if (!IsLoggedIn)
            {
                Logging.LogError("AmazonGameCircleProvider: ShowLeaderboardUI: User needs to be authenticated first");
                return;
            }

            GameCircleSocial.Instance.ShowLeaderboardUI();
        }

        /// <summary>
        /// Clears local state only. The GameCircle user is not signed out, and m_profileInfo keeps
        /// every entry, including the player's.
        /// </summary>
        public override void Logout()
        {
            Logging.Log("AmazonGameCircleProvider: Logout");

            m_userId = string.Empty;
            m_userAlias = string.Empty;
            m_loginCallback = null;
        }

        /// <summary>
        /// Returns true as soon as the friend request starts. The real outcome goes to the
        /// callback.
        /// </summary>
        public override bool RefreshInfo(Common.SocialProviderDelegate callback)
        {
            Logging.Log("AmazonGameCircleProvider: RefreshInfo");

            if (GameCircleSocial.Instance.localUser == null)
            {
                Logging.LogError("AmazonGameCircleProvider: RefreshInfo: User not authenticated");
                return false;
            }

            if (string.IsNullOrEmpty(m_userId))
            {
                Logging.LogError("AmazonGameCircleProvider: RefreshInfo: User not authenticated");
                return false;
            }

            // Profiles-updated fires and the callback runs even when loading fails; in that case
            // the callback gets false and the cache is left unchanged.
            GameCircleSocial.Instance.localUser.LoadFriends((result) =>
                {
                    Logging.Log("AmazonGameCircleProvider: RefreshInfo: LoadFriends result=" + result);
                    if (result)
                    {
                        UpdateUserInfo(GameCircleSocial.Instance.localUser.friends);
                    }

                    FireOnProfilesUpdated();

                    if (callback != null)
                    {
                        callback(result);
                    }
                });

            return true;
        }

        /// <summary>
        /// Answers synchronously from the cache. The callback runs before the method returns,
        /// always with true, and may receive a null ProfilePic if no picture has arrived. Empty or
        /// unknown ids return false without invoking the callback.
        /// </summary>
        public override bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback)
        {
            if (string.IsNullOrEmpty(userId))
            {
                Logging.LogError("AmazonGameCircleProvider: GetProfilePicFor: (null) id");
                return false;
            }

            if (!m_profileInfo.ContainsKey(userId))
            {
                Logging.LogError("AmazonGameCircleProvider: GetProfilePicFor: unknown id");
                return false;
            }

            UserInfo userInfo = m_profileInfo[userId];
            if (callback != null)
            {
                callback(userInfo, true);
            }

            return true;
        }

        /// <summary>
        /// Merges friend profiles into m_profileInfo keyed by id. Existing entries keep their
        /// stored name, while new ones get id, name and provider type. Each friend's old texture is
        /// destroyed and replaced by a copy of the Unity image, or by null. For example, a cached
        /// friend with a picture whose image is now null ends up with no picture.
        /// </summary>
        private void UpdateUserInfo(IEnumerable<IUserProfile> profiles)
        {
            foreach (IUserProfile unityUser in profiles)
            {
                // The id is the dictionary key, so friends without one cannot be stored.
                if (string.IsNullOrEmpty(unityUser.id))
                {
                    Logging.LogError("AmazonGameCircleProvider: UpdateUserInfo: friend with (null) id : " + unityUser.userName);
                    continue;
                }

                UserInfo userInfo;
                if (m_profileInfo.ContainsKey(unityUser.id))
                {
                    userInfo = m_profileInfo[unityUser.id];
                }
                else
                {
                    userInfo = new UserInfo();
                    userInfo.Id = unityUser.id;
                    userInfo.Name = unityUser.userName;
                    userInfo.SocialProviderType = SocialProviderType.GameCircle;
                    m_profileInfo.Add(unityUser.id, userInfo);
                }

                if (userInfo.ProfilePic != null)
                {
                    Destroy(userInfo.ProfilePic);
                }

                if (unityUser.image != null)
                {
                    Logging.Log("AmazonGameCircleProvider: UpdateUserInfo: unityFriend.image != null");
                    // A cloned copy is stored, so destroying it on the next refresh leaves the
                    // Unity-owned image intact.
                    userInfo.ProfilePic = (Texture2D)MonoBehaviour.Instantiate(unityUser.image);
                }
                else
                {
                    userInfo.ProfilePic = null;
                }
            }
        }

        /// <summary>
        /// A failed authentication ends the login at once. A successful one waits for the
        /// local-player event before the callback fires.
        /// </summary>
        private void OnLoggedIn(bool success)
        {
            Logging.Log("AmazonGameCircleProvider: OnLoggedIn success=" + success);

            if (success)
            {
                AGSPlayerClient.RequestLocalPlayer();
            }
            else
            {
                OnFinishedLogin(false);
            }
        }

        /// <summary>
        /// Clearing the callback after the call makes any later finish, success or failure, a
        /// no-op.
        /// </summary>
        void OnFinishedLogin(bool success)
        {
            if (m_loginCallback != null)
            {
                m_loginCallback(success);
                m_loginCallback = null;
            }
        }

        /// <summary>
        /// Processing moves to a coroutine so it can wait a frame and later yield on the avatar
        /// download.
        /// </summary>
        void OnLocalPlayerReceived(AGSRequestPlayerResponse playerResponse)
        {
            StartCoroutine("OnLocalPlayerReceivedCoroutine", playerResponse);
        }

        IEnumerator OnLocalPlayerReceivedCoroutine(object playerResponseObject)
        {
            AGSRequestPlayerResponse playerResponse = (AGSRequestPlayerResponse)playerResponseObject;

            // The checks below run one frame after the AGS event.
            yield return null;

            if (playerResponse == null)
            {
                Logging.LogError("AmazonGameCircleProvider: OnLocalPlayerReceived: playerResponse == null");
                OnFinishedLogin(false);
                yield break;
            }

            if (playerResponse.IsError())
            {
                Logging.LogError("AmazonGameCircleProvider: OnLocalPlayerReceived: playerResponse.IsError() == true: " + playerResponse.error);
                OnFinishedLogin(false);
                yield break;
            }

            if (playerResponse.player == null)
            {
                Logging.LogError("AmazonGameCircleProvider: OnLocalPlayerReceived: localPlayer.player == null");
                OnFinishedLogin(false);
                yield break;
            }

            AGSPlayer gameCirclePlayer = playerResponse.player;
            m_userId = gameCirclePlayer.playerId;
            m_userAlias = gameCirclePlayer.alias;

            Logging.Log("AmazonGameCircleProvider: OnLocalPlayerReceived: m_userId = " + m_userId);

            // Telemetry records "True" or "False" for every response that reaches this point,
            // including the empty-id failure just below.
            bool success = !string.IsNullOrEmpty(m_userId);
            TelemetryParams parameters = new TelemetryParams("Authentication", success.ToString());

            SingletonManager.Get<TelemetryManager>().LogEvent("GameCircle", parameters);

            if (string.IsNullOrEmpty(m_userId))
            {
                Logging.LogError("AmazonGameCircleProvider: OnLocalPlayerReceived: playerId is empty");
                OnFinishedLogin(false);
                yield break;
            }

            UserInfo playerInfo = null;
            // A reused entry, for example one left from an earlier login, keeps its existing
            // IsPlayer and provider type. Id and name are refreshed in both cases.
            if (m_profileInfo.ContainsKey(m_userId))
            {
                playerInfo = m_profileInfo[m_userId];
            }
            else
            {
                playerInfo = new UserInfo();
                playerInfo.Id = m_userId;
                playerInfo.IsPlayer = true;
                playerInfo.SocialProviderType = SocialProviderType.GameCircle;
                m_profileInfo.Add(m_userId, playerInfo);
            }

            playerInfo.Id = m_userId;
            playerInfo.Name = m_userAlias;

            // Login is reported as successful before the avatar is fetched. Callers get the name
            // now and the picture later through user-info updates.
            OnFinishedLogin(true);

            // With no avatar URL, the user-info update fires at once with false. Otherwise this
            // waits for the download coroutine to finish. In both cases profiles-updated fires
            // afterwards.
            if ( string.IsNullOrEmpty( gameCirclePlayer.avatarUrl ) )
            {
                Logging.LogWarning("AmazonGameCircleProvider: OnLocalPlayerReceived: player.avatarUrl is empty");
                FireOnUserInfoUpdated(playerInfo, false);
            }
            else
            {
                GetProfilePicCoroutineParameters getProfilePicCoroutineParameters = new GetProfilePicCoroutineParameters();
                getProfilePicCoroutineParameters.UserId = m_userId;
                getProfilePicCoroutineParameters.ProfilePicUrl = gameCirclePlayer.avatarUrl;
                yield return StartCoroutine("GetProfilePicCoroutine", getProfilePicCoroutineParameters);
            }

            FireOnProfilesUpdated();
        }

        /// <summary>
        /// Downloads an avatar for a user who must already be in m_profileInfo; if the entry is
        /// missing, the download is skipped. On a download error or a null texture, the existing
        /// ProfilePic is kept.
        /// </summary>
        IEnumerator GetProfilePicCoroutine(object getProfilePicCoroutineParametersObject)
        {
            GetProfilePicCoroutineParameters getProfilePicCoroutineParameters = (GetProfilePicCoroutineParameters)getProfilePicCoroutineParametersObject;

            yield return null;

            if (string.IsNullOrEmpty(getProfilePicCoroutineParameters.UserId))
            {
                Logging.LogError("AmazonGameCircleProvider: GetProfilePicCoroutine: UserId is empty");
                yield break;
            }

            if (string.IsNullOrEmpty(getProfilePicCoroutineParameters.ProfilePicUrl))
            {
                Logging.LogError("AmazonGameCircleProvider: GetProfilePicCoroutine: ProfilePicUrl is empty");
                yield break;
            }

            UserInfo userInfo = null;
            if( m_profileInfo.ContainsKey(getProfilePicCoroutineParameters.UserId) )
            {
                userInfo = m_profileInfo[getProfilePicCoroutineParameters.UserId];
            }

            if( userInfo == null )
            {
                Logging.LogError("AmazonGameCircleProvider: GetProfilePicCoroutine: Failed to find userInfo for " + getProfilePicCoroutineParameters.UserId);
                yield break;
            }

            // The using block disposes the request once its texture has been read.
            using( WWW www = new WWW(getProfilePicCoroutineParameters.ProfilePicUrl) )
            {
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Logging.LogError("AmazonGameCircleProvider: GetProfilePicCoroutine: Failed to download user pic: " + www.error);
                }
                else
                {
                    Texture2D tex = www.texture;
                    if (tex != null)
                    {
                        userInfo.ProfilePic = tex;
                    }
                    else
                    {
                        Logging.LogError("AmazonGameCircleProvider: GetProfilePicCoroutine: Texture downloaded is null");
                    }
                }
            }

            // This fires whenever the entry has any picture. That may be an older one, for example
            // when the download failed but a previous picture remains.
            if (userInfo.ProfilePic != null)
            {
                FireOnUserInfoUpdated(userInfo, true);
            }
        }
    }
}
