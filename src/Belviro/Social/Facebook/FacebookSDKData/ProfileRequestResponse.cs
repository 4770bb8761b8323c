/*
 * ProfileRequestResponse extends Person with a FriendsData field, so one object carries a person's
 * six string fields plus a nested friends list.
 */
using UnityEngine;

namespace Belviro.Social.Facebook.FacebookSDKData
{
    [System.Serializable]
    public class ProfileRequestResponse : Person
    {
        public FriendsData friends;
    }

    [System.Serializable]
    public class Person
    {
        public string id;
        public string name;
        public string first_name;
        public string username;
        public string gender;
        public string locale;
    }
}
