/*
 * Serializable wrapper that holds a list of Person entries in its data field.
 */
using System.Collections.Generic;

namespace Belviro.Social.Facebook.FacebookSDKData
{
    [System.Serializable]
    public class FriendsData
    {
        public List<Person> data;
    }
}
