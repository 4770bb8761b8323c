// Stand-in for Stan's Assets' Android Native Plugin (Google Play Games and Google+: GooglePlayConnection,
// GooglePlayManager, GooglePlusAPI) and for the maker's Java share bridge to Google+ (GooglePlusSocialGate): there is no
// Google service here. Connecting signs in a test player with two friends, whose pictures load as textures; the UIs and
// shares are written to the log. Each answer comes a frame later through UnityEngine.SignInServices, which a test can
// make refuse.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AndroidNativePlugin
{
    public enum GPConnectionState
    {
        STATE_DISCONNECTED,
        STATE_CONNECTING,
        STATE_CONNECTED,
    }

    /// <summary>The plug-in's connection, made on first use (lost when the player quits, like the real one).</summary>
    public class GooglePlayConnection : MonoBehaviour
    {
        private static GooglePlayConnection s_instance;
        private GPConnectionState m_state;

        public static event Action ActionPlayerConnected;
        public static event Action ActionPlayerDisconnected;

        public static GooglePlayConnection instance
        {
            get { return Instance(ref s_instance); }
        }

        public static bool HasInstance
        {
            get { return s_instance != null; }
        }

        public static GPConnectionState state
        {
            get { return HasInstance ? s_instance.m_state : GPConnectionState.STATE_DISCONNECTED; }
            internal set { instance.m_state = value; }
        }

        public void connect()
        {
            state = GPConnectionState.STATE_CONNECTING;
            Instance(ref GooglePlayManager.s_instance);
            SignInServices.Answer(() =>
            {
                if (SignInServices.Refuse)
                {
                    state = GPConnectionState.STATE_DISCONNECTED;
                    ActionPlayerDisconnected?.Invoke();
                    return;
                }
                state = GPConnectionState.STATE_CONNECTED;
                ActionPlayerConnected?.Invoke();
            });
        }

        internal static T Instance<T>(ref T instance) where T : MonoBehaviour
        {
            if (instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }

    /// <summary>The plug-in's Google Play Games client, made when the connection starts.</summary>
    public class GooglePlayManager : MonoBehaviour
    {
        internal static GooglePlayManager s_instance;

        private readonly GooglePlayerTemplate[] m_players =
        {
            new GooglePlayerTemplate("110000000000000000001", "Test Player"),
            new GooglePlayerTemplate("110000000000000000002", "Alex"),
            new GooglePlayerTemplate("110000000000000000003", "Sam"),
        };

        public static event Action<GooglePlayResult> ActionAchievementsLoaded;
        public static event Action<GooglePlayResult> ActionFriendsListLoaded;

        public static GooglePlayManager instance
        {
            get { return GooglePlayConnection.Instance(ref s_instance); }
        }

        public static bool HasInstance
        {
            get { return s_instance != null; }
        }

        /// <summary>The signed-in player; null while not connected.</summary>
        public GooglePlayerTemplate player
        {
            get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED ? m_players[0] : null; }
        }

        public List<string> friendsList { get; private set; } = new List<string>();

        public GooglePlayerTemplate GetPlayerById(string playerId)
        {
            return m_players.FirstOrDefault(p => p.playerId == playerId);
        }

        public void LoadAchievements()
        {
            SignInServices.Answer(() => ActionAchievementsLoaded?.Invoke(Result()));
        }

        public void LoadFriends()
        {
            SignInServices.Answer(() =>
            {
                var result = Result();
                if (result.isSuccess)
                {
                    friendsList = m_players.Skip(1).Select(p => p.playerId).ToList();
                }
                ActionFriendsListLoaded?.Invoke(result);
            });
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Google Play: the achievements screen is shown");
        }

        public void ShowLeaderBoardsUI()
        {
            Debug.Log("Google Play: the leaderboards screen is shown");
        }

        public void ShowLeaderBoard(string leaderboardId)
        {
            Debug.Log("Google Play: the leaderboard " + leaderboardId + " is shown");
        }

        private static GooglePlayResult Result()
        {
            bool success = !SignInServices.Refuse && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
            return new GooglePlayResult(success ? 0 : 4, success ? "" : "SIGN_IN_REQUIRED");
        }
    }

    public class GooglePlayerTemplate
    {
        public GooglePlayerTemplate(string playerId, string name)
        {
            this.playerId = playerId;
            this.name = name;
        }

        public event Action IconLoaded;
        public event Action ImageLoaded;

        public string playerId { get; private set; }
        public string name { get; private set; }
        public Texture2D icon { get; private set; }
        public Texture2D image { get; private set; }

        public bool hasIconImage
        {
            // Always true in this stub, so every test player seems to have a picture; in the real
            // plug-in this depends on whether the player's Google profile has one.
            get { return true; }
        }

        public bool hasHiResImage
        {
            get { return true; }
        }

        public void LoadIcon()
        {
            SignInServices.Answer(() =>
            {
                // Unlike the real plug-in, which loads the player's picture, the icon here is a
                // new blank 96 by 96 texture; LoadImage below does the same at 512 by 512.
                icon = new Texture2D(96, 96);
                IconLoaded?.Invoke();
            });
        }

        public void LoadImage()
        {
            SignInServices.Answer(() =>
            {
                image = new Texture2D(512, 512);
                ImageLoaded?.Invoke();
            });
        }
    }

    public class GooglePlayResult
    {
        public GooglePlayResult(int response, string message)
        {
            this.response = response;
            this.message = message;
        }

        public int response { get; private set; }
        public string message { get; private set; }

        public bool isSuccess
        {
            get { return response == 0; }
        }

        public bool isFailure
        {
            get { return !isSuccess; }
        }
    }

    public class GooglePlusAPI
    {
        public static readonly GooglePlusAPI instance = new GooglePlusAPI();

        public void clearDefaultAccount()
        {
            // The real call clears the account chosen on the device; this stub only marks the
            // connection disconnected and raises no ActionPlayerDisconnected.
            GooglePlayConnection.state = GPConnectionState.STATE_DISCONNECTED;
        }
    }

    /// <summary>The maker's Java bridge that opens Google+'s share box; here the share is written to the log.</summary>
    public static class GooglePlusSocialGate
    {
        public static void StartShareLink(string message, string url, string recipientsJson, string selfJson)
        {
            Debug.Log("Google+: shared link " + url + ": " + message + " to " + recipientsJson + " from " + selfJson);
        }

        public static void StartShareImage(string message, string photoUrl, string localImagePath, string recipientsJson, string selfJson)
        {
            Debug.Log("Google+: shared image " + localImagePath + ": " + message + " to " + recipientsJson + " from " + selfJson);
        }
    }
}
