using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Belviro.Core;
using Belviro.Achievements;
using BelviroSocial = Belviro.Social;
using Belviro.Social.GameCircle;

namespace Belviro
{
    /// <summary>
    /// Amazon GameCircle implementation of the achievement provider.
    /// </summary>
    public class GameCircleAchievementsProvider : AchievementProviderBase
	{
        #region Properties (2)

        protected override string ProviderName { get { return "GameCircleAchievementsProvider"; } }

        public override AchievementProviderType AchievementProviderTypeType { get { return AchievementProviderType.AmazonGameCircle; } }

        protected override bool IsAutenticated { get { return SingletonManager.Get<AmazonGameCircleManager>().IsLoggedIn; } }

        protected override bool IsAutenticationComplete { get { return SingletonManager.Get<AmazonGameCircleManager>().IsAuthenticationComplete; } }

        #endregion Properties (2)

        #region Methods (9)
        // Public Methods (3) 

        /// <summary>
        /// Shows the GameCircle Achievements UI
        /// </summary>
        public override void ShowAchievements()
        {
            // if we are logged into GameCircle, show the UI
            if (SingletonManager.Get<AmazonGameCircleManager>().IsLoggedIn)
            {
                SingletonManager.Get<AmazonGameCircleManager>().ShowAchievementsUI();
            }
        }

        /// <summary>
        /// Shows the GameCircle Leaderboards UI
        /// </summary>
        /// <param name='context'>
        /// Context, usually supplied by the launcher in the backend.
        /// This determins where the player should go first in the leaderboard.
        /// </param>
        public override void ShowLeaderboards(string context)
        {
            // if we are logged into GameCircle, show the UI
            if (SingletonManager.Get<AmazonGameCircleManager>().IsLoggedIn)
            {
                SingletonManager.Get<AmazonGameCircleManager>().ShowLeaderboardUI(context);
            }
        }

        /// <summary>
        /// Reports the progress to GameCircle for an Achievement.
        /// </summary>
        /// <param name='achievement'>
        /// Achievement.
        /// </param>
        protected override void ReportProgressToProvider(Achievement achievement)
        {
            // According to GameCircleSocial Achievement documentation: if we are at the full progress, the game will be adviced with report complete
            // else, is the progress < 1 but greater than 0, game will be advised with report progress, to show a banner of achivements correspondingly
            if (achievement.Progress >= 1.0f)
            {
                GameCircleSocial.Instance.ReportProgress(achievement.GameCircleId, 100.0f, (bool success) =>
                {
                    if (success)
                    {
                        // no need to check if the achievement was new or incremented in this case
                        achievement.HasReported(true);
                        Logging.Log("GameCircleAchievementsProvider: ReportProgressToProvider: id=" + achievement.GameCircleId + " , progress=" + 100.0f);
                    }
                    else
                    {
                        Logging.LogWarning("GameCircleAchievementsProvider: ReportProgressToProvider: " + "ReportProgress: Failed to report completion of achievement " + achievement.AchievementId + "(" + achievement.GameCircleId + ")");
                    }
                });
            }
            else if (achievement.Progress > 0.0f)
            {
                GameCircleSocial.Instance.ReportProgress(achievement.GameCircleId, (double)(achievement.Progress * 100f), (bool success) =>
                {
                    if (success)
                    {
                        // no need to check if the achievement was new or incremented in this case
                        achievement.HasReported(false);
                        Logging.Log("GameCircleAchievementsProvider: ReportProgressToProvider: id=" + achievement.GameCircleId + " , progress=" + (achievement.Progress * 100f));
                    }
                    else
                    {
                        Logging.LogWarning("GameCircleAchievementsProvider: ReportProgressToProvider: " + "Failed to report progress of achievement " + achievement.AchievementId + "(" + achievement.GameCircleId + "), progress=" + (achievement.Progress * 100f));
                    }
                });
            }
            else if (!achievement.IsHidden)
            {
                GameCircleSocial.Instance.ReportProgress(achievement.GameCircleId, 0.0, (bool success) =>
                {
                    if (success)
                    {
                        // no need to check if the achievement was new or incremented in this case
                        achievement.HasReported(false);
                        Logging.Log("GameCircleAchievementsProvider: ReportProgressToProvider: id=" + achievement.GameCircleId + " , progress=" + 0.0f);
                    }
                    else
                    {
                        Logging.LogWarning("GameCircleAchievementsProvider: ReportProgressToProvider: " + "Failed to report progress of achievement " + achievement.AchievementId + "(" + achievement.GameCircleId + ")");
                    }
                });
            }
		}

        protected override void ReportProgressToProvider(Leaderboard leaderboard)
        {
            if (leaderboard.ReportScore && leaderboard.Score > 0L)
            {
                GameCircleSocial.Instance.ReportScore(leaderboard.Score, leaderboard.GameCircleId, (bool success) =>
                {
                    if (success)
                    {
                        leaderboard.ReportScore = false;
                        Logging.Log("GameCircleAchievementsProvider: ReportProgressToProvider: id=" + leaderboard.GameCircleId + " , score=" + leaderboard.Score);
                    }
                    else
                    {
                        Logging.LogWarning("GameCircleAchievementsProvider: ReportProgressToProvider: " + "ReportProgress: Failed to report score for leaderboard " + leaderboard.LeaderboardId);
                    }
                });
            }
        }

        /// <summary>
        /// Call back once authentication completes. If auth fails, log warning, else load
        /// achievements.
        /// </summary>
        /// <param name='success'>
        /// Success.
        /// </param>
        public override void OnAuthenticateComplete( bool success )
        {
            Logging.Log("GameCircleAchievementsProvider: OnAuthenticateComplete: " + success );	

            // Load achievements once authenticated
            if( success )
            {
                GameCircleSocial.Instance.LoadAchievementDescriptions(OnLoadAchievementDescriptions);
            }
        }

        /// <summary>
        /// Once we get a list of available Achievement Descriptions from GameCircle, compare it to our local
        /// list of Achievements as matching pairs and call social load achievements.
        /// </summary>
        /// <param name='gameCircleAchievements'>
        /// Remote GameCircle achievements.
        /// </param>
        private void OnLoadAchievementDescriptions( IAchievementDescription[] gameCircleAchievements )
        {
            Logging.Log("GameCircleAchievementsProvider: OnLoadAchievementDescriptions: loading " + gameCircleAchievements.Length + " achievements");

            bool recordMismatch = false;
            string error = "Achievement error report\n";
            HashSet<IAchievementDescription> foundGameCircleDescriptions = new HashSet<IAchievementDescription>();
			foreach( Achievement achievement in AchievementList )
			{
				bool foundMatchingDescription = false;		
				foreach( IAchievementDescription gameCircleDescription in gameCircleAchievements )
				{
                    if (string.CompareOrdinal(gameCircleDescription.id, achievement.AchievementId) == 0 ||
                        string.CompareOrdinal(gameCircleDescription.id, achievement.GameCircleId) == 0)
					{
                        foundMatchingDescription = true;
                        foundGameCircleDescriptions.Add(gameCircleDescription);
						achievement.SocialLinkFound = true;
					}
				}
				
				if( foundMatchingDescription == false )
				{
                    // mark the error
                    recordMismatch = true;
                    error += "Could not find matching achievement for (local) " + achievement.name + "\n";
				}
			}
			
            // in case there are extra whilst ours is the same
			if( foundGameCircleDescriptions.Count != gameCircleAchievements.Length )
			{
                foreach (IAchievementDescription gameCircleDescription in gameCircleAchievements)
				{
                    if (!foundGameCircleDescriptions.Contains(gameCircleDescription))
					{
                        recordMismatch = true;
                        error += "Could not find matching achievement for GameCircle achievement " + gameCircleDescription.id + "\n";
					}
				}
			}

			if( recordMismatch )
			{
                Logging.LogWarning("GameCircleAchievementsProvider: OnLoadAchievementDescriptions: " + error);
			}
			
			else
			{
				GameCircleSocial.Instance.LoadAchievements( OnLoadAchievementProgress );
			}
		}

        /// <summary>
        /// Updates the local achievement state with matched remote achievement state.
        /// </summary>
        /// <param name='gameCircleAchievements'>
        /// Achievements from social media service.
        /// </param>
        private void OnLoadAchievementProgress( IAchievement[] gameCircleAchievements )
        {
            foreach (IAchievement gameCircleAchievement in gameCircleAchievements)
            {
                Achievement achievement = FindAchievement(gameCircleAchievement.id);
				if( achievement != null )
				{
                    achievement.LoadProgress((float)gameCircleAchievement.percentCompleted, gameCircleAchievement.completed);
				}
			}	
            Logging.Log("GameCircleAchievementsProvider: OnLoadAchievementProgress finished");
		}

        #endregion Methods (9)
	}
}
