namespace Belviro.Social.Common
{
    /// <summary>
    /// Achievement provider base.
    /// </summary>
    public abstract class SocialScoreProviderBase : SocialProviderBase, ISocialProvider, ISocialScoreProvider
    {
        /// <summary>
        /// Shows the achievements UI.
        /// </summary>
        public abstract void ShowAchievementsUI();

        /// <summary>
        /// Shows the leaderboard UI.
        /// </summary>
        public abstract void ShowLeaderboardUI(string currentContext);
    }
}
