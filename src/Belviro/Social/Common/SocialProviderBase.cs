using System.Collections.Generic;

namespace Belviro.Social.Common
{
	/// <summary>
	/// The shared part of a social network's provider: the profiles it knows, keyed by user id, and the events that tell
	/// of them.
	/// </summary>
	public abstract class SocialProviderBase : ProviderBase, ISocialProvider
	{
		protected readonly Dictionary<string, UserInfo> m_profileInfo = new Dictionary<string, UserInfo>();

		public event OnUserInfoUpdatedHandler OnUserInfoUpdated;
		public event OnProfilesUpdatedHandler OnProfilesUpdated;

		public bool IsInitialised { get; protected set; }
		public abstract bool IsLoggedIn { get; }
		public abstract string UserId { get; }
		public abstract string Username { get; }

		public abstract void Login(SocialProviderDelegate callback);
		public abstract void Logout();
		public abstract bool RefreshInfo(SocialProviderDelegate callback);
		public abstract bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback);

		protected void FireOnUserInfoUpdated(UserInfo userInfo, bool picOnly)
		{
			var ev = OnUserInfoUpdated;
			if (ev != null)
			{
				ev(userInfo, picOnly);
			}
		}

		protected void FireOnProfilesUpdated()
		{
			var ev = OnProfilesUpdated;
			if (ev != null)
			{
				ev(m_profileInfo);
			}
		}
	}
}
