/*
 * A serializable record of one user's id, display name, screen name, and profile image URLs in
 * plain and https form.
 */
using System;

namespace Belviro.Social.Twitter.Providers
{
    [Serializable]
    public class TwitterUserObject 
    {
        public string id_str;
        public string name;
        public string screen_name;
        public string profile_image_url;
        public string profile_image_url_https;
    }
}
