using Belviro.Social.Common;
using Belviro.Social.Facebook.FacebookUnitySDK;

namespace Belviro.Social.Facebook.FaceBookWebSDK
{
    /// <summary>
    /// Editor web SDK provider for Facebook integration.
    /// It gets called by the plugin script on the web player. Allows you to play in the Facebook Canvas directly from the Unity editor.
    /// </summary>
    public class EditorFBSDKProvider : EditorFacebookSDKProvider
    {
        #region Constructor
        public EditorFBSDKProvider() : base()
        {
        }
        #endregion
    }
}
