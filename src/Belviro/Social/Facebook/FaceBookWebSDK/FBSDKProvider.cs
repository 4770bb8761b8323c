using Belviro.Social.Common;
using Belviro.Social.Facebook.FacebookUnitySDK;

namespace Belviro.Social.Facebook.FaceBookWebSDK
{
    /// <summary>
    /// Web SDK provider for Facebook integration.
    /// It gets called by the plugin script on the web player.
    /// </summary>
    public class FBSDKProvider : FacebookSDKProvider
    {
        #region Constructor
        public FBSDKProvider() : base()
        {
        }
        #endregion
    }
}
