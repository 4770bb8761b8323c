namespace Belviro.Social.GooglePlay
{
    using Core;
    using Common;
    
    /// <summary>
    /// A--Game Android Code.
    /// </summary>
    public class RequestProfilePicParams
    {
        public string UserId;
        public PictureDownloadedDelegate Callback;
    }

    /// <summary>
    /// A--Game Android Code.
    /// </summary>
    public class UserImageDownloadRequest
    {
        public string m_URL;
        public string m_UserID;
    }

    /// <summary>
    /// Shared base for the Google Play social provider implementations. (Provides score and share functionality.)
    /// </summary>
    public abstract class GooglePlayProviderBase : SocialProviderBase, ISocialProvider, ISocialScoreProvider, ISocialShareProvider
    {
        /// <summary>
        /// Shows the default UI of the third party to bring the player to their Achievements activity page
        /// </summary>
        public abstract void ShowAchievementsUI();
        
        /// <summary>
        /// Shows the default UI of the third party to bring the player to their Leaderboards activity page
        /// </summary>
        public abstract void ShowLeaderboardUI(string currentContext);

        /// <summary>
        /// Posts a message to the player's activity feed
        /// </summary>
        /// <returns><c>true</c>, if share was posted, <c>false</c> otherwise.</returns>
        /// <param name="message">Message.</param>
        /// <param name="photoUrl">Photo URL.</param>
        /// <param name="localImageDataPath">Local image data.</param>
        /// <param name="callback">delegate to be called if posting is cancelled or completed with result status</param>
        public abstract bool PostShare(
            string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback);

        /// <summary>
        /// Creates a chat with specified list of userIds (MAX 8 user IDs), and posts a message
        /// </summary>
        /// <returns><c>true</c>, if share was posted <c>false</c> otherwise.</returns>
        /// <param name="userIds">List of userId</param>
        /// <param name="message">Message.</param>
        /// <param name="photoUrl">Photo URL.</param>
        /// <param name="localImageDataPath">Local image data.</param> 
        /// <param name="callback">delegate to be called if posting is cancelled or completed with result status</param>             
        public abstract bool PostShare(
            string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback);

    }
}
