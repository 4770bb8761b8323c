namespace Belviro.Social.Facebook.FacebookSDKData
{
    [System.Serializable]
    public class FBApplication
    {
        public string name; //	The application name
        public string canvas_name; //	The application canvas namespace.
        public string id; //The application namespace ID.
    }
}
