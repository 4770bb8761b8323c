using System.Collections.Generic;
using System;

namespace Belviro.Social.Facebook.FacebookSDKData
{
    [System.Serializable]
    public class AppRequest
    {
        public string id; //if this request was sent to a user, the request ID (e.g. '5663800309') of the assigned request. Format: fb.me/<requestID>user_id. Example: '1234567890' if this app was launched from a request. Not defined otherwise.
        public FBApplication application; //the app that sent the request as an application object.
        public Person from; //if the request was from one user to another, the user_id (e.g. '1307') of sender. Not defined otherwise.
        public Person to; // if the request was from one user to another, the user_id (e.g. '1307') of recipient. Not defined otherwise.
        public string message; //if this app was launched from a request, the optional message 'content' that this app's user provided when the request was sent. Example: 'Check out my new island!'. Not defined otherwise.
        public string data; //the custom data that the request's app stored in a request_data key when the request was sent.
        public DateTime created_time; //if this app was launched from a request, the timestamp when the request was created. Not defined otherwise.
        public string type; //if this app was launched from a request, the type of request sent from the sender (e.g. 'GIFT'). Not defined otherwise.

        public bool IsUserToUserRequest()
        {
            return from != null;
        }
    }

    [System.Serializable]
    public class AppRequestResponse
    {
        public List<AppRequest> data;
    }

    [System.Serializable]
    public class SendRequestResponse
    {
        public string request; // The request ID.
        public List<string> to; //The recipient(s) of the user request.
    }
}
