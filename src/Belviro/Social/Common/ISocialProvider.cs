namespace Belviro.Social.Common
{
	/// <summary>
	/// A social network as the game sees it, whether a manager or one of its providers: log-in, the player's and friends'
	/// profiles and pictures.
	/// </summary>
	public interface ISocialProvider
	{
		event OnUserInfoUpdatedHandler OnUserInfoUpdated;
		event OnProfilesUpdatedHandler OnProfilesUpdated;

		bool IsInitialised { get; }
		bool IsLoggedIn { get; }
		string UserId { get; }
		string Username { get; }

		void Login(SocialProviderDelegate callback);
		void Logout();
		bool RefreshInfo(SocialProviderDelegate callback);
		bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback);
	}

	/// <summary>
	/// A social network with achievements and leaderboards.
	/// </summary>
	public interface ISocialScoreProvider
	{
		void ShowAchievementsUI();
		void ShowLeaderboardUI(string currentContext);
	}

	/// <summary>
	/// A social network the player can post to, publicly or to some friends.
	/// </summary>
	public interface ISocialShareProvider
	{
	}
}
