namespace Belviro.Social.Common
{
    /// <summary>
    /// Advanced Social Provider base, with support for leaderboards and achivements
    /// </summary>
    public abstract class SocialScoreProviderManagerBase<T> : SocialProviderManagerBase<T>,
                                                              ISocialProvider,
                                                              ISocialScoreProvider
                                                              where T : ProviderBase, ISocialScoreProvider, ISocialProvider
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Belviro.Social.Common.SocialScoreProviderManagerBase"/> class.
        /// </summary>
        protected SocialScoreProviderManagerBase() : base() {}
        #endregion
       
        #region ISocialProvider implementation
        /// <summary>
        /// Shows the achievements UI.
        /// </summary>
        public void ShowAchievementsUI()
        {
            if(Provider != null) {
                Provider.ShowAchievementsUI(); }
        }

        /// <summary>
        /// Shows the leaderboard UI.
        /// </summary>
        public void ShowLeaderboardUI(string currentContext)
        {
            if(Provider != null) {
                Provider.ShowLeaderboardUI(currentContext); }
        }
        #endregion
    }
}
