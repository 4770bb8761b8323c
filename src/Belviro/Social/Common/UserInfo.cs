using UnityEngine;

namespace Belviro.Social.Common
{
	public enum SocialProviderType
	{
		None,
		Facebook,
		Twitter,
		GooglePlay,
		GameCenter,
		GameCircle,
	}

	/// <summary>
	/// The player's or a friend's profile on a social network.
	/// </summary>
	public class UserInfo
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public bool IsPlayer { get; set; }
		public string Gender { get; set; }
		public Texture2D ProfilePic { get; set; }
		public SocialProviderType SocialProviderType { get; set; }
	}
}
