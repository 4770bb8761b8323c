using Belviro.Social.Common;

namespace Belviro.Social.Facebook.Providers
{
	/// <summary>
	/// What a profile refresh hands to its coroutine.
	/// </summary>
	public class FBRequestInfoParams
	{
		public SocialProviderDelegate callback;
	}

	/// <summary>
	/// What a profile picture download hands to its coroutine.
	/// </summary>
	public class FBPictureRequestParams
	{
		public PictureDownloadedDelegate callback;
		public string userId;
	}

	/// <summary>
	/// What a share hands to its coroutine.
	/// </summary>
	public class FBSharePostParams
	{
		public string[] To;
		public string Message;
		public string LocalImageDataPath;
		public string PhotoUrl;
		public OnSharePostedHandler Callback;
	}
}
