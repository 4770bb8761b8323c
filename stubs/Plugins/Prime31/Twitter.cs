// Stand-in for Prime31's Twitter plug-in for Android (TwitterAndroid, TwitterManager): there is no Twitter here. The
// player signs in as a test account; REST requests are answered from a small table of users (the player's followers and
// the accounts the player follows overlap in two), and posted statuses and direct messages are written to the log. Each
// answer comes a frame later through UnityEngine.SignInServices, which a test can make refuse.
#pragma warning disable CS0067 // events the game subscribes to that nothing here raises
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class TwitterAndroid
    {
        private const string c_playerId = "2000000001";

        private static readonly Dictionary<string, string> s_users = new Dictionary<string, string>
        {
            { c_playerId, "Test Player" }, { "2000000002", "Alex" }, { "2000000003", "Sam" }, { "2000000004", "Jordan" }, { "2000000005", "Casey" },
        };

        private static bool s_loggedIn;

        /// <summary>
        /// The keys and the URL scheme are ignored and nothing connects; the real plug-in uses them
        /// to identify the app to Twitter. The initialized event comes a frame later.
        /// </summary>
        public static void init(string consumerKey, string consumerSecret, string urlScheme)
        {
            SignInServices.Answer(TwitterManager.twitterInitialized);
        }

        public static bool isLoggedIn()
        {
            return s_loggedIn;
        }

        /// <summary>
        /// No log-in screen or browser opens, whatever the argument; the result depends only on
        /// SignInServices.Refuse.
        /// </summary>
        public static void showLoginDialog(bool useExternalBrowserForAuthentication)
        {
            SignInServices.Answer(() =>
            {
                s_loggedIn = !SignInServices.Refuse;
                if (s_loggedIn)
                {
                    TwitterManager.loginSucceeded("testplayer");
                }
                else
                {
                    TwitterManager.loginFailed("The player cancelled the log-in");
                }
            });
        }

        public static void logout()
        {
            s_loggedIn = false;
        }

        /// <summary>
        /// methodType is ignored and the reply depends on the path alone, whereas the Twitter API
        /// expects each path to be called with its own method.
        /// </summary>
        public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
        {
            SignInServices.Answer(() =>
            {
                string json = s_loggedIn && !SignInServices.Refuse ? Answer(path, parameters) : null;
                if (json == null)
                {
                    TwitterManager.requestDidFail("The request to " + path + " was turned down");
                }
                else
                {
                    TwitterManager.requestDidFinish(Json.decode(json));
                }
            });
        }

        public static void postStatusUpdate(string status)
        {
            Debug.Log("Twitter: status posted: " + status);
        }

        public static void postStatusUpdate(string status, byte[] image)
        {
            Debug.Log("Twitter: status posted: " + status + " (with an image of " + image.Length + " bytes)");
        }

        private static string Answer(string path, Dictionary<string, string> parameters)
        {
            switch (path)
            {
                case "/1.1/account/verify_credentials.json":
                    return User(c_playerId);
                case "/1.1/users/show.json":
                    return s_users.ContainsKey(parameters["user_id"]) ? User(parameters["user_id"]) : "{\"errors\":[{\"code\":50,\"message\":\"User not found.\"}]}";
                case "/1.1/followers/ids.json":
                    return "{\"ids\":[\"2000000002\",\"2000000003\",\"2000000004\"],\"next_cursor_str\":\"0\",\"previous_cursor_str\":\"0\"}";
                case "/1.1/friends/ids.json":
                    return "{\"ids\":[\"2000000003\",\"2000000004\",\"2000000005\"],\"next_cursor_str\":\"0\",\"previous_cursor_str\":\"0\"}";
                case "/1.1/direct_messages/new.json":
                    Debug.Log("Twitter: direct message to " + parameters["user_id"] + ": " + parameters["text"]);
                    return "{\"id_str\":\"3000000001\"}";
                default:
                    return null;
            }
        }

        private static string User(string id)
        {
            string image = "pbs.twimg.com/profile_images/" + id + "/normal.png";
            return "{\"id_str\":\"" + id + "\",\"name\":\"" + s_users[id] + "\",\"screen_name\":\"" + s_users[id].Replace(" ", "").ToLowerInvariant() +
                "\",\"profile_image_url\":\"http://" + image + "\",\"profile_image_url_https\":\"https://" + image + "\"}";
        }
    }

    public static class TwitterManager
    {
        public static event Action<string> loginSucceededEvent;
        public static event Action<string> loginFailedEvent;
        public static event Action<object> requestDidFinishEvent;
        public static event Action<string> requestDidFailEvent;
        public static event Action<bool> tweetSheetCompletedEvent;
        public static event Action twitterInitializedEvent;

        // The plug-in's messages from the device, each raising its event.
        internal static void twitterInitialized()
        {
            twitterInitializedEvent?.Invoke();
        }

        internal static void loginSucceeded(string username)
        {
            loginSucceededEvent?.Invoke(username);
        }

        internal static void loginFailed(string error)
        {
            loginFailedEvent?.Invoke(error);
        }

        internal static void requestDidFinish(object result)
        {
            requestDidFinishEvent?.Invoke(result);
        }

        internal static void requestDidFail(string error)
        {
            requestDidFailEvent?.Invoke(error);
        }
    }
}
