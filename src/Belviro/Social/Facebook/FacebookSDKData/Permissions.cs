using System.Collections.Generic;
using UnityEngine;

namespace Belviro.Social.Facebook.FacebookSDKData
{
    [System.Serializable]
    public class Permissions
    {
        public int installed;       // Status: granted
        public int basic_info;      // Status: extended permission
        public int public_profile;  // Status: extended permission
        public int create_note;     // Status: extended permission
        public int photo_upload;    // Status: extended permission
        public int publish_actions; // Status: extended permission
        public int publish_checkins;// Status: extended permission
        public int publish_stream;  // Status: extended permission
        public int status_update;   // Status: extended permission
        public int share_item;      // Status: extended permission
        public int video_upload;    // Status: extended permission
        public int email;           // Status: extended permission
        public int user_friends;    // Status: extended permission
    }

    [System.Serializable]
    public class PermissionsResponse {
        public List<Permissions> data;
    }
}
