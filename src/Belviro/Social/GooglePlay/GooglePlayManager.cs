/*
 * Plugs Google Play into the shared social score manager base, typed on the native Google
 * provider. It overrides a fixed preferences key, a provider name and an auto-login flag for the
 * base. Both share overloads hand the call to the provider and return its result, or false when
 * none is set.
 */
using UnityEngine;

using Belviro.Core;
using Belviro.Social.Common;

namespace Belviro.Social.GooglePlay
{
    public class GooglePlayManager : SocialScoreProviderManagerBase<GoogleNativeProvider>, ISocialProvider, ISocialShareProvider
    {
        public GooglePlayManager() : base()
        {
        }

        public override string PlayerPrefsAuthenticationKey
        {
            get
            {
                return "GooglePlayHasAuthenticated";
            }
        }

        public override string ProviderName
        {
            get
            {
                return "GooglePlayManager";
            }
        }

        /// <summary>
        /// Hard-coded to true, so this manager always asks the base for auto-login.
        /// </summary>
        protected override bool ShouldAutoLogin 
        {
            get
            {
                return true;
            }
        }

        public bool PostShare( string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback )
        {
            // Returning false here means a missing provider looks the same to callers as a share
            // the provider itself refused.
            if (this.Provider == null)
            {
                return false;
            }
            return this.Provider.PostShare( message, photoUrl, localImageDataPath, callback );
        }

        /// <summary>
        /// Same guard as above, but passes the target user ids through unchanged.
        /// </summary>
        public bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
        {
            if (this.Provider == null)
            {
                return false;
            }
            return this.Provider.PostShare(userIds, message, photoUrl, localImageDataPath, callback);
        }
    }
}
