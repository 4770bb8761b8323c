using Belviro.Social.Common;

namespace Belviro.Social.Twitter.Providers
{
	/// <summary>
	/// Shared base for the Twitter social provider implementations. (Provides share functionality.)
	/// </summary>
	public abstract class TwitterProviderBase : SocialProviderBase, ISocialProvider, ISocialShareProvider
	{
		/// <summary>
		/// Tweets the message, with the photo URL or the local image, or sends it as a direct message to each user.
		/// </summary>
		public abstract bool PostShare(string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback);

		public abstract bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback);
	}
}
