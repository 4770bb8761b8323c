/*
 * Simulates a Google Play provider with a local flag and makes no platform calls. Login sets the
 * flag, runs OnLoggedIn, which calls a RefreshInfo that does no work, and then reports success.
 * UserId and Username stay empty even after login. GetProfilePicFor serves entries from the
 * inherited m_profileInfo cache, and both PostShare overloads report failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Belviro.Social.Common;

namespace Belviro.Social.GooglePlay
{
    public class EditorGooglePlayProvider : GooglePlayProviderBase
    {
        /// <summary>
        /// The only state this class keeps: Login sets it and Logout clears it.
        /// </summary>
        private bool m_isLoggedIn;

        public EditorGooglePlayProvider() : base()
        {
        }

        protected override string ProviderName
        {
            get
            {
                return "EditorGooglePlayProvider";
            }
        }

        public override bool IsLoggedIn
        {
            get
            {
                return m_isLoggedIn;
            }
        }

        /// <summary>
        /// Null whether or not Login has run, so code that reads the id after login gets null.
        /// </summary>
        public override string UserId
        {
            get
            {
                return null;
            }
        }

        public override string Username
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Always succeeds, and runs synchronously: the callback is invoked before Login returns,
        /// after OnLoggedIn has finished.
        /// </summary>
        public override void Login(SocialProviderDelegate callback)
        {
            Logging.Log("EditorGooglePlayProvider: Login");
            m_isLoggedIn = true;
            this.OnLoggedIn(true);
            if (callback != null)
            {
                callback(true);
            }
        }

        public override void ShowAchievementsUI()
        {
            // not implemented
        }

        public override void ShowLeaderboardUI(string currentContext)
        {
            // not implemented    
        }

        public override void Logout()
        {
            m_isLoggedIn = false;
        }

        /// <summary>
        /// Reports success without fetching anything and never invokes the callback, so a caller
        /// waiting on the callback gets no call.
        /// </summary>
        public override bool RefreshInfo(SocialProviderDelegate callback)
        {
            return true;
        }

        /// <summary>
        /// Same rules as the other providers: the cached entry is passed to the callback
        /// synchronously with true. An empty or unknown id returns false without calling back.
        /// </summary>
        public override bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback)
        {
            if (String.IsNullOrEmpty(userId) == true)
            {
                Logging.LogError("EditorGooglePlayProvider: GetProfilePicFor: (null) id");
                return false;
            }

            if (m_profileInfo.ContainsKey(userId) == false)
            {
                Logging.LogError("EditorGooglePlayProvider: GetProfilePicFor: unknown id");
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
        /// Both overloads return false without invoking the callback.
        /// </summary>
        public override bool PostShare(string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
        {
            return false;
        }

        public override bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback) 
        {
            return false;
        }

        /// <summary>
        /// Same merge rules as the GameCircle provider: empty ids are skipped, cached entries only
        /// get a new ProfilePic, and new ones are tagged GooglePlay.
        /// </summary>
        private void UpdateUserInfo( IEnumerable<UnityEngine.SocialPlatforms.IUserProfile> profiles )
        {
            foreach (var profile in profiles)
            {
                if (String.IsNullOrEmpty( profile.id ) == true)
                {
                    Logging.LogError( "EditorGooglePlayProvider: friend with (null) id : " + profile.userName );
                    continue;
                }

                UserInfo userInfo;
                if (this.m_profileInfo.ContainsKey( profile.id ) == true)
                {
                    userInfo = this.m_profileInfo[profile.id];
                }
                else
                {

                    userInfo = new UserInfo
                    {
                        Id = profile.id,
                        Name = profile.userName,
                        ProfilePic = profile.image,
                        SocialProviderType = SocialProviderType.GooglePlay
                    };
                    this.m_profileInfo.Add( profile.id, userInfo );
                }

                userInfo.ProfilePic = profile.image;
            }
        }

        private void OnLoggedIn(bool success)
        {
            Logging.Log("EditorGooglePlayProvider: OnLoggedIn success=" + success);

            this.RefreshInfo(null);
        }

    }
}
