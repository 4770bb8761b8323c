/*
 * Serializable type holding a single string id field.
 */
namespace Belviro.Social.Facebook.FacebookSDKData
{
    [System.Serializable]
    public class PicuteUploadedResponse
    {
        public string id;
    }
}
