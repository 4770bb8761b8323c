/*
 * Adapts the signed-in user from the GameCircleSocial singleton to the SocialScoreProviderBase
 * contract, keeping a cache of user entries in the inherited m_profileInfo dictionary. Login calls
 * Authenticate, and its result goes to OnLoggedIn. OnLoggedIn records the local user, logs a
 * telemetry event and calls RefreshInfo. RefreshInfo loads the user's friends, merges them into
 * the cache through UpdateUserInfo, then raises the profiles-updated event. GetProfilePicFor only
 * reads that cache, so it knows an id only after login or after a successful friends load.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using Belviro.Network.Analytics;
using Belviro.Social.Common;

namespace Belviro.Social.GameCircle
{
    public class EditorGameCircleProvider : SocialScoreProviderBase
    {
        public EditorGameCircleProvider()
            : base()
        {
        }

        protected override string ProviderName
        {
            get
            {
                return "EditorGameCircleProvider";
            }
        }

        /// <summary>
        /// Read live from the singleton's local user on every access rather than from a stored
        /// flag, so it is true only while that user exists and reports authenticated.
        /// </summary>
        public override bool IsLoggedIn
        {
            get
            {
                bool loggedIn = false;
                if (GameCircleSocial.Instance.localUser != null &&
                    GameCircleSocial.Instance.localUser.authenticated == true)
                {
                    loggedIn = true;
                }
                return loggedIn;
            }
        }

        /// <summary>
        /// Returns null when not authenticated, while Username returns string.Empty in the same
        /// case, so callers must test each one differently.
        /// </summary>
        public override string UserId
        {
            get
            {
                if (GameCircleSocial.Instance.localUser != null && GameCircleSocial.Instance.localUser.authenticated == true)
                {
                    return GameCircleSocial.Instance.localUser.id;
                }
                return null;
            }
        }

        public override string Username
        {
            get
            {
                if (GameCircleSocial.Instance.localUser != null && GameCircleSocial.Instance.localUser.authenticated == true)
                {
                    return GameCircleSocial.Instance.localUser.userName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The caller's callback runs after OnLoggedIn, so by then the local user is cached and a
        /// friends load has been started, though it may not have finished yet.
        /// </summary>
        public override void Login( SocialProviderDelegate callback )
        {
            Logging.Log( "EditorGameCircleProvider: Login" );
            GameCircleSocial.Instance.localUser.Authenticate(
                ( result ) =>
                {
                    this.OnLoggedIn( result );
                    if ( callback != null )
                    {
                        callback( result );
                    }
                } );
        }

        public override void ShowAchievementsUI()
        {
            // not implemented - amazon do not have a native UI for this.
        }

        public override void ShowLeaderboardUI( string currentContext )
        {
            // not implemented    
        }

        public override void Logout()
        { }

        /// <summary>
        /// A false return means no request was made and the callback is never invoked. A true
        /// return only means LoadFriends was started, and the real outcome reaches the callback
        /// later.
        /// </summary>
        public override bool RefreshInfo( SocialProviderDelegate callback )
        {
            if ( GameCircleSocial.Instance.localUser == null )
            {
                Logging.LogError( "EditorGameCircleProvider: RefreshInfo: User not authenticated" );
                return false;
            }

            if ( GameCircleSocial.Instance.localUser.authenticated == false )
            {
                Logging.LogError( "EditorGameCircleProvider: RefreshInfo: User not authenticated" );
                return false;
            }

            if ( GameCircleSocial.Instance.localUser != null && GameCircleSocial.Instance.localUser.authenticated  ==true)
            {   // load the friends of the user
                GameCircleSocial.Instance.localUser.LoadFriends(
                    (result) =>
                        {
                            Logging.Log( "EditorGameCircleProvider: RefreshInfo: LoadFriends result=" + result );
                            if ( result == true )
                            {
                                // The cache is updated before the event fires, so listeners see
                                // the new entries. A failed load leaves the cache unchanged but
                                // still passes false to the callback.
                                this.UpdateUserInfo( GameCircleSocial.Instance.localUser.friends );
                                this.FireOnProfilesUpdated();
                            }
                            if ( callback != null )
                            {
                                callback( result );
                            }
                        } );
            }

            return true;
        }

        /// <summary>
        /// Nothing is downloaded here: the cached UserInfo is handed to the callback synchronously
        /// with true. For example, a friend id loaded earlier returns true at once, while an id
        /// never seen returns false and the callback is not called.
        /// </summary>
        public override bool GetProfilePicFor( string userId, PictureDownloadedDelegate callback )
        {
            if ( String.IsNullOrEmpty( userId ) == true )
            {
                Logging.LogError( "EditorGameCircleProvider: GetProfilePicFor: (null) id" );
                return false;
            }

            if ( m_profileInfo.ContainsKey( userId ) == false )
            {
                Logging.LogError( "EditorGameCircleProvider: GetProfilePicFor: unknown id" );
                return false;
            }

            UserInfo userInfo = m_profileInfo[userId];
            if ( callback != null )
            {
                callback( userInfo, true );
            }

            return true;
        }

        /// <summary>
        /// Profiles with an empty id are skipped. An id already cached keeps its first Name and
        /// only has ProfilePic refreshed. New ids get a fresh GameCircle entry.
        /// </summary>
        private void UpdateUserInfo( IEnumerable<IUserProfile> profiles )
        {
            foreach ( IUserProfile profile in profiles )
            {
                if ( String.IsNullOrEmpty( profile.id ) == true )
                {
                    Logging.LogError( "EditorGameCircleProvider: friend with (null) id : " + profile.userName );
                    continue;
                }

                UserInfo userInfo;
                if ( this.m_profileInfo.ContainsKey( profile.id ) == true )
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
                        SocialProviderType = SocialProviderType.GameCircle
                    };
                    this.m_profileInfo.Add( profile.id, userInfo );
                }

                userInfo.ProfilePic = profile.image;
            }
        }

        /// <summary>
        /// Runs on both success and failure. If the local user's id is already cached, only the
        /// picture is updated and the entry keeps its existing IsPlayer value; otherwise a new
        /// entry is added with IsPlayer set.
        /// </summary>
        private void OnLoggedIn( bool success )
        {
            Logging.Log( "EditorGameCircleProvider: OnLoggedIn success=" + success );

            if ( GameCircleSocial.Instance.localUser != null )
            {
                UserInfo user = null;
                if ( this.m_profileInfo.ContainsKey( GameCircleSocial.Instance.localUser.id ) == true )
                {
                    user = m_profileInfo[GameCircleSocial.Instance.localUser.id];
                    user.ProfilePic = GameCircleSocial.Instance.localUser.image;
                }
                else
                {
                    user = new UserInfo
                    {
                        Id = GameCircleSocial.Instance.localUser.id,
                        IsPlayer = true,
                        Name = GameCircleSocial.Instance.localUser.userName,
                        ProfilePic = GameCircleSocial.Instance.localUser.image,
                        SocialProviderType = SocialProviderType.GameCircle
                    };
                    this.m_profileInfo.Add( GameCircleSocial.Instance.localUser.id, user );
                }
            }

            // The event records the success flag as text, such as "True" or "False". On success it
            // adds the user name and a hash of the id, computed with a fixed extra argument, in
            // place of the raw id.
            TelemetryParams analyticsParams = new TelemetryParams( "Authentication", success.ToString() );
            if ( success == true )
            {
                analyticsParams.Add( "GCUserName", GameCircleSocial.Instance.localUser.userName );
                analyticsParams.Add( "GCID", Core.Crypto.Hash.ComputeHash( GameCircleSocial.Instance.localUser.id, Core.Crypto.Hash.Algorithm.MD5, "Belviro" ) );
            }
            Core.SingletonManager.Get<TelemetryManager>().LogEvent( "GameCircle", analyticsParams );

            // Starts a friends load after every login attempt with no callback. After a failed
            // login it returns false at once, because the user is not authenticated.
            this.RefreshInfo( null );
        }
    }
}
