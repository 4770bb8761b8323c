using Belviro.Core;
using Belviro.Social.Common;

namespace Belviro.Social.Facebook
{
    /// <summary>
    /// This class is used when <see cref="Belviro.Social.Facebook.FacebookProviderManager.OnRequestsReceived"/> is fired.
    /// </summary>
    public class FacebookRequest
    {
		/// <summary>
		/// Id of the request to be used when accepting this request.
		/// </summary>
		public string Id;
		
		/// <summary>
		/// User who sent the request.
		/// </summary>
		public UserInfo From;

		/// <summary>
		/// Dynamic data associated with this request.
		/// </summary>
        public string Data;
    }
}
