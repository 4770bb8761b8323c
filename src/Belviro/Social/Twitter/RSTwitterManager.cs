/*
 * Exposes Twitter through the shared social manager base, which holds the provider; both PostShare
 * overloads forward to that provider and return false when there is none.
 */
using Belviro.Social.Common;
using Belviro.Social.Twitter.Providers;

namespace Belviro.Social.Twitter
{
	/// <summary>
	/// The Twitter service: log-in, the player's profile and friends, and posts, through its provider.
	/// </summary>
	public class RSTwitterManager : SocialProviderManagerBase<TwitterProviderBase>, ISocialProvider, ISocialShareProvider
	{
		public override string PlayerPrefsAuthenticationKey
		{
			get { return "TwitterHasAuthenticated"; }
		}

		public override string ProviderName
		{
			get { return "RSTwitterManager"; }
		}

		public bool PostShare(string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
		{
			// With no provider, failure is reported only through the return value, and the
			// callback is never invoked.
			if (Provider == null)
			{
				return false;
			}
			return Provider.PostShare(message, photoUrl, localImageDataPath, callback);
		}

		/// <summary>
		/// Given user ids, the provider sends the message as a direct message to each user instead
		/// of tweeting it.
		/// </summary>
		public bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
		{
			if (Provider == null)
			{
				return false;
			}
			return Provider.PostShare(userIds, message, photoUrl, localImageDataPath, callback);
		}
	}
}
