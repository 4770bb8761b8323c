using System.Collections.Generic;
using Belviro.Social.Common;

namespace Belviro.Social.Facebook
{
    public abstract class FacebookProviderBase : ProviderBase, ISocialProvider, ISocialShareProvider
    {
        /// <summary>
        /// The profile info.
        /// </summary>
        protected readonly Dictionary<string, UserInfo> m_profileInfo = new Dictionary<string, UserInfo>();

        public abstract bool IsInitialised { get; protected set; }
        public abstract bool IsLoggedIn { get; }
        public abstract string UserId { get; }
        public abstract string Username { get; protected set; }

        public abstract void Login(SocialProviderDelegate callback);

        public abstract bool RefreshInfo(SocialProviderDelegate callback);

        public abstract void CheckForRequests();

        public abstract bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback);

        public abstract bool SendRequest(string[] to, string message,
                                RequestFilters filters, string[] excludeIds, int? maxRecipients,
                                string data, string title, OnRequestsSentHandler callback);

        public abstract void AcceptRequests(List<FacebookRequest> requests);

        public abstract void AcceptAllRequests();

        public abstract bool PostShare(string message, string photoUrl, string localImageDataPath,
                                OnSharePostedHandler callback);

        public abstract bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath,
                                 OnSharePostedHandler callback);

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
        /// Event fired when application requests are received
        /// </summary>
        public event RSFacebookManager.OnFacebookRequestsReceivedHandler OnRequestsReceived;

        #endregion

        #region ISocialProvider methods
        /// <summary>
        /// Sends a logout request and closes down the session
        /// </summary>
        public virtual void Logout() 
        { 
            m_profileInfo.Clear();
        }
        #endregion

        #region Events

        /// <summary>
        /// Raises the on user info updated event.
        /// </summary>
        /// <param name="userInfo">User info.</param>
        /// <param name="picOnly">If set to <c>true</c> pic only.</param>
        protected void FireOnUserInfoUpdated(UserInfo userInfo, bool picOnly)
        {
            var ev = OnUserInfoUpdated;
            if (ev != null)
            {
                ev(userInfo, picOnly);
            }
        }

        /// <summary>
        /// Raises the on profiles updated event.
        /// </summary>
        protected void FireOnProfilesUpdated()
        {
            OnProfilesUpdatedHandler ev = OnProfilesUpdated;
            if (ev != null)
            {
                ev(m_profileInfo);
            }
        }

        /// <summary>
        /// Raises the on application requests received event.
        /// </summary>
        /// <param name="requests">Requests.</param>
        protected void FireOnRequestsReceived(List<FacebookRequest> requests)
        {
            RSFacebookManager.OnFacebookRequestsReceivedHandler ev = OnRequestsReceived;
            if (ev != null)
            {
                ev(requests);
            }
        }
        #endregion
    }
}
