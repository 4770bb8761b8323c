/*
 * Adapts Unity's Social API for Game Center to the shared score-provider base. It installs
 * GameCenterPlatform as the active social platform, signs in the local user, and caches the player
 * and friends as UserInfo entries keyed by id in m_profileInfo. Login goes through OnLoggedIn,
 * which stores the player, sends an Authentication telemetry event and, on success, calls
 * RefreshInfo. RefreshInfo loads friends asynchronously, merges them through UpdateUserInfo and
 * raises the profiles-updated event. Each member checks again that Social.Active is a
 * GameCenterPlatform and returns false, empty or early with a logged error if it is not.
 */
using Belviro.Core;
using Belviro.Network.Analytics;
using Belviro.Social.Common;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

namespace Belviro.Social.GameCenter
{
    using Social = UnityEngine.Social;

    public class UnityGameCenterProvider : SocialScoreProviderBase
    {

        public UnityGameCenterProvider()
        {
            
        }

        protected override string ProviderName
        {
            get { return "UnityGameCenterProvider"; }
        }

        public override bool IsLoggedIn
        {
            get
            {
                // A null localUser and an unauthenticated one both give false, so this can be
                // polled before Login completes.
                GameCenterPlatform gameCenterPlatform = Social.Active as GameCenterPlatform;
                if (gameCenterPlatform == null)
                {
                    Logging.LogError("UnityGameCenterProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                    return false;
                }

                bool isAuthenticated = false;
                if (Social.Active.localUser != null && Social.Active.localUser.authenticated)
                {
                    isAuthenticated = true;
                }

                return isAuthenticated;
            }
        }

        public override string UserId
        {
            get
            {
                GameCenterPlatform gameCenterPlatform = Social.Active as GameCenterPlatform;
                if (gameCenterPlatform == null)
                {
                    Logging.LogError("UnityGameCenterProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                    return string.Empty;
                }

                // Returns string.Empty rather than a stale id whenever the user is not
                // authenticated; Username below follows the same rule.
                if (Social.Active.localUser != null && Social.Active.localUser.authenticated)
                {
                    return Social.Active.localUser.id;
                }

                return string.Empty;
            }
        }

        public override string Username
        {
            get
            {
                GameCenterPlatform gameCenterPlatform = Social.Active as GameCenterPlatform;
                if (gameCenterPlatform == null)
                {
                    Logging.LogError("UnityGameCenterProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                    return string.Empty;
                }

                if (Social.Active.localUser != null && Social.Active.localUser.authenticated)
                {
                    return Social.Active.localUser.userName;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Base initialisation runs first. The platform is then replaced only when Social.Active is
        /// set to something other than Game Center. A null Social.Active is left null, so the check
        /// below logs an error, yet IsInitialised is still set to true.
        /// </summary>
        public override void Initialise( CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour.WaitingFor waitingFor )
        {
            base.Initialise(waitingFor);

            bool createGameCenterPlatform = false;
            if( Social.Active != null )
            {
                createGameCenterPlatform = !( Social.Active is GameCenterPlatform );
            }
            if( createGameCenterPlatform )
            {
                Logging.Log("UnityGameCenterProvider: Setting Social.Active to be GameCenterPlatform");
                Social.Active = new GameCenterPlatform();
            }

            GameCenterPlatform gameCenterPlatform = Social.Active as GameCenterPlatform;
            if (gameCenterPlatform == null)
            {
                Logging.LogError("UnityGameCenterProvider: UnityEngine.Social.Active is not GameCenterPlatform");
            }

            IsInitialised = true;
        }

        /// <summary>
        /// The callback gets one of three outcomes: false at once when the platform is wrong, true
        /// at once when the user is already authenticated, or Unity's asynchronous Authenticate
        /// result otherwise.
        /// </summary>
        public override void Login(Common.SocialProviderDelegate callback)
        {
            Logging.Log("UnityGameCenterProvider: Login");

            GameCenterPlatform gameCenterPlatform = Social.Active as GameCenterPlatform;
            if (gameCenterPlatform == null)
            {
                Logging.LogError("UnityGameCenterProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            // OnLoggedIn still runs when the user is already authenticated, so the player entry,
            // telemetry and friends refresh happen on every Login, and the callback fires
            // synchronously.
            if (Social.Active.localUser.authenticated)
            {
                OnLoggedIn(true);
                if (callback != null)
                {
                    callback(true);
                }
                return;
            }

            // OnLoggedIn runs before the caller's callback, so when the callback sees true the
            // player entry is cached and a friends load has been started.
            Social.Active.localUser.Authenticate((result) => 
                {
                    OnLoggedIn(result); 
                    if (callback != null)
                    {
                        callback(result);
                    }
                });
        }

        public override void ShowAchievementsUI()
        {
            // With a non-Game Center platform, IsLoggedIn logs its own error and returns false, so
            // the method returns here and the type check below is not reached in that case.
            if (!IsLoggedIn)
            {
                Logging.LogError("UnityGameCenterProvider: ShowAchievementsUI: User needs to be authenticated first");
                return;
            }

            GameCenterPlatform gameCenterPlatform = Social.Active as GameCenterPlatform;
            if (gameCenterPlatform == null)
            {
                Logging.LogError("UnityGameCenterProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                return;
            }

            Social.Active.ShowAchievementsUI();
        }

        public override void ShowLeaderboardUI(string currentContext)
        {
            if (!IsLoggedIn)
            {
                Logging.LogError("UnityGameCenterProvider: ShowLeaderboardUI: User needs to be authenticated first");
                return;
            }

            GameCenterPlatform gameCenterPlatform = Social.Active as GameCenterPlatform;
            if (gameCenterPlatform == null)
            {
                Logging.LogError("UnityGameCenterProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                return;
            }

            Logging.LogError("UnityGameCenterProvider: Failed to find leaderboard for " + currentContext);
            // currentContext only feeds the log line above; Game Center's own leaderboard screen
            // opens without choosing a specific board.
            gameCenterPlatform.ShowLeaderboardUI();
        }

        public override void Logout()
        {
            
        }

        /// <summary>
        /// True means the friends request was started, not that it finished; the callback receives
        /// LoadFriends' result later. False means nothing was requested and the callback is never
        /// invoked.
        /// </summary>
        public override bool RefreshInfo(Common.SocialProviderDelegate callback)
        {
            GameCenterPlatform gameCenterPlatform = Social.Active as GameCenterPlatform;
            if (gameCenterPlatform == null)
            {
                Logging.LogError("UnityGameCenterProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                return false;
            }

            if (Social.Active.localUser == null)
            {
                Logging.LogError("UnityGameCenterProvider: RefreshInfo: User not authenticated");
                return false;
            }

            if (!Social.Active.localUser.authenticated)
            {
                Logging.LogError("UnityGameCenterProvider: RefreshInfo: User not authenticated");
                return false;
            }

            Social.Active.localUser.LoadFriends((result) =>
                {
                    Logging.Log("UnityGameCenterProvider: RefreshInfo: LoadFriends result=" + result);

                    // On failure the cache is left as it was and no profiles-updated event fires,
                    // but the callback still receives false.
                    if (result)
                    {
                        UpdateUserInfo(Social.Active.localUser.friends);
                        FireOnProfilesUpdated();
                    }

                    if (callback != null)
                    {
                        callback(result);
                    }
                });

            return true;
        }

        /// <summary>
        /// Reads only the cache filled by OnLoggedIn and UpdateUserInfo and downloads nothing, so
        /// an id is unknown until a login or RefreshInfo has stored it. The callback runs
        /// synchronously with true even when ProfilePic is null.
        /// </summary>
        public override bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback)
        {
            if( string.IsNullOrEmpty(userId) )
            {
                Logging.LogError("UnityGameCenterProvider: GetProfilePicFor: (null) id");
                return false;
            }

            if ( !m_profileInfo.ContainsKey(userId) )
            {
                Logging.LogError("UnityGameCenterProvider: GetProfilePicFor: unknown id");
                return false;
            }

            UserInfo userInfo = m_profileInfo[userId];
            if( callback != null )
            {
                callback(userInfo, true);
            }

            return true;
        }

        /// <summary>
        /// New ids get an entry with id, name and the GameCenter type. Existing entries keep their
        /// stored name, and only the picture is replaced. Example: a friend cached with a picture
        /// whose new profile has no image ends with ProfilePic null.
        /// </summary>
        private void UpdateUserInfo(System.Collections.Generic.IEnumerable<IUserProfile> profiles)
        {
            foreach (IUserProfile unityUser in profiles)
            {
                // Profiles without an id are skipped because the id is the cache key.
                if( string.IsNullOrEmpty(unityUser.id) )
                {
                    Logging.LogError("UnityGameCenterProvider: friend with (null) id : " + unityUser.userName);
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
                    userInfo.SocialProviderType = SocialProviderType.GameCenter;
                    m_profileInfo.Add(unityUser.id, userInfo);
                }

                if (unityUser.image != null)
                {
                    Logging.Log("UnityGameCenterProvider: OnLoggedIn: unityFriend.image != null");
                    // Instantiate clones the texture, so the cached UserInfo holds its own copy
                    // rather than the platform's image object.
                    userInfo.ProfilePic = (Texture2D)MonoBehaviour.Instantiate(unityUser.image);
                }
                else
                {
                    userInfo.ProfilePic = null;
                }
            }
        }

        /// <summary>
        /// Runs after every login attempt, whether it succeeded or not. The player entry is written
        /// only when the local user is authenticated. The telemetry event is sent whenever the
        /// platform check passes.
        /// </summary>
        private void OnLoggedIn(bool success)
        {
            Logging.Log("UnityGameCenterProvider: OnLoggedIn success=" + success);

            GameCenterPlatform gameCenterPlatform = Social.Active as GameCenterPlatform;
            if (gameCenterPlatform == null)
            {
                Logging.LogError("UnityGameCenterProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                return;
            }

            if (Social.Active.localUser != null && Social.Active.localUser.authenticated)
            {
                UserInfo playerInfo = null;
                if (m_profileInfo.ContainsKey(Social.Active.localUser.id))
                {
                    playerInfo = m_profileInfo[Social.Active.localUser.id];
                }
                else
                {
                    playerInfo = new UserInfo();
                    playerInfo.Id = Social.Active.localUser.id;
                    // IsPlayer is set only when the entry is created here; an id already in the
                    // cache keeps its existing fields apart from the picture.
                    playerInfo.IsPlayer = true;
                    playerInfo.Name = Social.Active.localUser.userName;
                    playerInfo.SocialProviderType = SocialProviderType.GameCenter;
                    m_profileInfo.Add(Social.Active.localUser.id, playerInfo);
                }

                if (Social.Active.localUser.image != null)
                {
                    Logging.Log("UnityGameCenterProvider: OnLoggedIn: UnityEngine.Social.Active.localUser.image != null");
                    playerInfo.ProfilePic = (Texture2D)MonoBehaviour.Instantiate(Social.Active.localUser.image);
                }
                else
                {
                    playerInfo.ProfilePic = null;
                }
            }

            // The value is bool.ToString(), so the event carries Authentication as "True" or
            // "False".
            TelemetryParams parameters = new TelemetryParams("Authentication", success.ToString());

            SingletonManager.Get<TelemetryManager>().LogEvent("GameCenter", parameters);

            if (success)
            {
                // Starts the asynchronous friends load with no callback; its completion is visible
                // only through the profiles-updated event raised in RefreshInfo.
                RefreshInfo(null);
            }
        }
    }
}
