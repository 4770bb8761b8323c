// Part of the stand-in for Unity's UnityEngine: Social and its platforms (UnityEngine.SocialPlatforms: the local one;
// UnityEngine.SocialPlatforms.GameCenter: Apple Game Center). There is no Game Center here: a platform answers a frame
// later as a signed-in test player with two friends, lists the achievements the host configures, and keeps achievement
// progress and scores in memory.
// SignInServices is the host's side of every sign-in stand-in (these and the plug-ins'): a test makes them refuse or
// stay silent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }
    }

    /// <summary>The sign-in services' stand-ins answer through this on the next frame, as after a round trip.</summary>
    public static class SignInServices
    {
        private static Answers s_answers;

        /// <summary>Host setting: the services refuse (log-ins fail, requests, posts and reports are turned down).</summary>
        public static bool Refuse { get; set; }

        /// <summary>Host setting: the services give no answer at all.</summary>
        public static bool Offline { get; set; }

        public static void Answer(Action answer)
        {
            if (Offline)
            {
                return;
            }
            if (s_answers == null)
            {
                var go = new GameObject("SignInServices");
                Object.DontDestroyOnLoad(go);
                s_answers = go.AddComponent<Answers>();
            }
            s_answers.m_due.Add(answer);
        }

        private sealed class Answers : MonoBehaviour
        {
            internal readonly List<Action> m_due = new List<Action>();

            private void Update()
            {
                var due = m_due.ToArray();
                m_due.Clear();
                foreach (var answer in due)
                {
                    answer();
                }
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
    }

    public interface IAchievementDescription
    {
        string id { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    public interface IScore
    {
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
    }

    /// <summary>
    /// The platform Social.Active starts with. Its service lists the achievements configured for the game, and knows the
    /// progress reported to it (the highest of each) and the scores.
    /// </summary>
    public class Local : ISocialPlatform
    {
        private readonly Player m_localUser = new Player("1000", "TestPlayer");
        private readonly Dictionary<string, double> m_progress = new Dictionary<string, double>();
        private readonly Dictionary<string, List<long>> m_scores = new Dictionary<string, List<long>>();

        /// <summary>Host setting: the achievement ids configured for the game on the service, as the store's configuration would hold them.</summary>
        public string[] ConfiguredAchievements { get; set; } = new string[0];

        public ILocalUser localUser
        {
            get { return m_localUser; }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            SignInServices.Answer(() =>
            {
                if (!SignInServices.Refuse)
                {
                    double known;
                    m_progress[achievementID] = m_progress.TryGetValue(achievementID, out known) ? Math.Max(known, progress) : progress;
                }
                Call(callback, !SignInServices.Refuse);
            });
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            SignInServices.Answer(() =>
            {
                if (!SignInServices.Refuse)
                {
                    if (!m_scores.ContainsKey(board))
                    {
                        m_scores[board] = new List<long>();
                    }
                    m_scores[board].Add(score);
                }
                Call(callback, !SignInServices.Refuse);
            });
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            SignInServices.Answer(() =>
            {
                List<long> scores;
                callback(m_scores.TryGetValue(leaderboardID, out scores) ? scores.Select(s => (IScore)new Score()).ToArray() : new IScore[0]);
            });
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            SignInServices.Answer(() => callback(ConfiguredAchievements.Select(id => (IAchievementDescription)new Achievement(id, 0)).ToArray()));
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            SignInServices.Answer(() => callback(m_progress.Select(p => (IAchievement)new Achievement(p.Key, p.Value)).ToArray()));
        }

        public void ShowAchievementsUI()
        {
            Debug.Log(GetType().Name + ": the achievements screen is shown");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log(GetType().Name + ": the leaderboards screen is shown");
        }

        private static void Call(Action<bool> callback, bool result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }

        private class Profile : IUserProfile
        {
            public Profile(string id, string userName)
            {
                this.id = id;
                this.userName = userName;
                image = new Texture2D(64, 64);
            }

            public string userName { get; private set; }
            public string id { get; private set; }
            public Texture2D image { get; private set; }
        }

        private sealed class Player : Profile, ILocalUser
        {
            public Player(string id, string userName) : base(id, userName)
            {
                friends = new IUserProfile[0];
            }

            public IUserProfile[] friends { get; private set; }
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                SignInServices.Answer(() =>
                {
                    authenticated = !SignInServices.Refuse;
                    Call(callback, authenticated);
                });
            }

            public void LoadFriends(Action<bool> callback)
            {
                SignInServices.Answer(() =>
                {
                    bool loaded = authenticated && !SignInServices.Refuse;
                    if (loaded)
                    {
                        friends = new IUserProfile[] { new Profile("1001", "Alex"), new Profile("1002", "Sam") };
                    }
                    Call(callback, loaded);
                });
            }
        }

        private sealed class Achievement : IAchievementDescription, IAchievement
        {
            public Achievement(string id, double percentCompleted)
            {
                this.id = id;
                this.percentCompleted = percentCompleted;
            }

            public string id { get; private set; }
            public double percentCompleted { get; private set; }

            public bool completed
            {
                get { return percentCompleted >= 100.0; }
            }
        }

        private sealed class Score : IScore
        {
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : Local
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value)
        {
        }
    }
}
