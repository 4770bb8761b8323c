using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
 
using UnityEngine.SocialPlatforms.GameCenter;
 
using Belviro.Core;
using Belviro.Achievements;
using BelviroSocial = Belviro.Social;
using Belviro.Social.GameCenter;

namespace Belviro
{
    /// <summary>
    /// Apple GameCenter implementation of the achievement provider.
    /// </summary>
    public class GameCenterAchievementsProvider : AchievementProviderBase
	{
        #region Properties (2)

        protected override string ProviderName { get { return "GameCenterAchievementsProvider"; } }

        public override AchievementProviderType AchievementProviderTypeType { get { return AchievementProviderType.GameCenter; } }

        protected override bool IsAutenticated { get { return SingletonManager.Get<GameCenterManager>().IsLoggedIn; } }

        protected override bool IsAutenticationComplete { get { return SingletonManager.Get<GameCenterManager>().IsAuthenticationComplete; } }

        #endregion Properties (2)

        #region Methods (9)
        // Public Methods (3) 

        /// <summary>
        /// Shows the GameCenter Achievements UI
        /// </summary>
        public override void ShowAchievements()
        {
            // if we are logged into GameCenter, show the UI
            if (SingletonManager.Get<GameCenterManager>().IsLoggedIn)
            {
                SingletonManager.Get<GameCenterManager>().ShowAchievementsUI();
            }
        }

        /// <summary>
        /// Shows the GameCenter Leaderboards UI
        /// </summary>
        /// <param name='context'>
        /// Context, usually supplied by the launcher in the backend.
        /// This determins where the player should go first in the leaderboard.
        /// </param>
        public override void ShowLeaderboards(string context)
        {
            // if we are logged into game center, show the UI
            if (SingletonManager.Get<GameCenterManager>().IsLoggedIn)
            {
                SingletonManager.Get<GameCenterManager>().ShowLeaderboardUI(context);
            }
        }

        /// <summary>
        /// Reports the progress to GameCenter for an Achievement.
        /// </summary>
        /// <param name='achievement'>
        /// Achievement.
        /// </param>
        protected override void ReportProgressToProvider(Achievement achievement)
        {
            GameCenterPlatform platform = UnityEngine.Social.Active as GameCenterPlatform;
            if (platform == null)
            {
                Logging.LogError("GameCenterAchievementsProvider: UnityEngine.Social.Active is not GameCenterPlatform"); 
                return;
            }

            // According to GameCenterPlatform Achievement documentation: if we are at the full progress, the game will be adviced with report complete
            // else, is the progress < 1 but greater than 0, game will be advised with report progress, to show a banner of achivements correspondingly
            if (achievement.Progress >= 1.0f)
            {
                UnityEngine.Social.Active.ReportProgress(achievement.GameCenterIdWithoutGroup, 100.0f, (bool success) =>
                {
                    if (success)
                    {
                        // no need to check if the achievement was new or incremented in this case
                        achievement.HasReported(true);
                        Logging.Log("GameCenterAchievementsProvider: ReportProgressToProvider: id=" + achievement.GameCenterId + " (" + achievement.GameCenterIdWithoutGroup + "), progress=" + 100.0f);
                    }
                    else
                    {
                        Logging.LogWarning("GameCenterAchievementsProvider: ReportProgressToProvider: " + "ReportProgress: Failed to report completion of achievement " + achievement.AchievementId + "(" + achievement.GameCenterIdWithoutGroup + ")");
                    }
                });
            }
            else if (achievement.Progress > 0.0f)
            {
                UnityEngine.Social.Active.ReportProgress(achievement.GameCenterIdWithoutGroup, (double)(achievement.Progress * 100f), (bool success) =>
                {
                    if (success)
                    {
                        // no need to check if the achievement was new or incremented in this case
                        achievement.HasReported(false);
                        Logging.Log("GameCenterAchievementsProvider: ReportProgressToProvider: id=" + achievement.GameCenterId + " (" + achievement.GameCenterIdWithoutGroup + "), progress=" + (achievement.Progress * 100f));
                    }
                    else
                    {
                        Logging.LogWarning("GameCenterAchievementsProvider: ReportProgressToProvider: " + "Failed to report progress of achievement " + achievement.AchievementId + "(" + achievement.GameCenterIdWithoutGroup + "), progress=" + (achievement.Progress * 100f));
                    }
                });
            }
            else if (!achievement.IsHidden)
            {
                UnityEngine.Social.Active.ReportProgress(achievement.GameCenterIdWithoutGroup, 0.0, (bool success) =>
                {
                    if (success)
                    {
                        // no need to check if the achievement was new or incremented in this case
                        achievement.HasReported(false);
						Logging.Log("GameCenterAchievementsProvider: ReportProgressToProvider: id=" + achievement.GameCenterId + " (" + achievement.GameCenterIdWithoutGroup + "), progress=" + 0.0f);
                    }
                    else
                    {
                        Logging.LogWarning("GameCenterAchievementsProvider: ReportProgressToProvider: " + "Failed to report progress of achievement " + achievement.AchievementId + "(" + achievement.GameCenterIdWithoutGroup + ")");
                    }
                });
            }
		}

        /// <summary>
        /// Reports the progress to GameCenter for a Leaderboard.
        /// </summary>
        /// <param name='leaderboard'>
        /// Leaderboard.
        /// </param>
        protected override void ReportProgressToProvider(Belviro.Achievements.Leaderboard leaderboard)
        {
            // no implementation required here as reports are performed via ReportLeaderboardProgress
        }

        /// <summary>
        /// Call back once authentication completes. If auth fails, log warning, else load
        /// achievements.
        /// 
        /// Also loads scores which are required to match remote scores in leaderboards.
        /// </summary>
        /// <param name='success'>
        /// Success.
        /// </param>
        public override void OnAuthenticateComplete( bool success )
        {
            GameCenterPlatform platform = UnityEngine.Social.Active as GameCenterPlatform;
            if (platform == null)
            {
                Logging.LogError("GameCenterAchievementsProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                return;
            }

            Logging.Log("GameCenterAchievementsProvider: OnAuthenticateComplete: " + success );	

            // Load achievements once authenticated
            if( success )
            {
                UnityEngine.Social.Active.LoadAchievementDescriptions( OnLoadAchievementDescriptions );
				
				GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
			
                // load scores for leaderboards
                StartCoroutine(LoadScoresAsync());
            }
        }

        #endregion Methods (9)

        #region Methods (9)
        // Private Methods (7) 

        /// <summary>
        /// Coroutine to load scores for all remote leaderboards.
        /// We seem to require these to be performed before the UI is shown otherwise they will be inaccurate.
        /// This might be due to some sort of batching for menial requests.
        /// </summary>
        /// <returns>
        /// The scores async.
        /// </returns>
        private System.Collections.IEnumerator LoadScoresAsync()
        {
            // need to yield to end of frame or we try to show the login UI too early and cause crashes (iOS)
            yield return null;
			
            foreach( Leaderboard leaderboard in LeaderboardList )
			{	
                Leaderboard localLeaderboard = leaderboard;
                bool waitForLeaderboard = true;
                Logging.Log("GameCenterAchievementsProvider: LoadScoresAsync: loading scores for leaderboard " + localLeaderboard.GameCenterIdWithoutGroup);
                UnityEngine.Social.Active.LoadScores(localLeaderboard.GameCenterIdWithoutGroup, ( IScore[] scores ) =>
                {
					if( scores != null )
					{
                        Logging.Log("GameCenterAchievementsProvider: LoadScoresAsync: scores for leaderboard " + localLeaderboard.GameCenterIdWithoutGroup + " is " + scores.Length);
					}
					else
					{
                        Logging.Log("GameCenterAchievementsProvider: LoadScoresAsync: scores for leaderboard " + localLeaderboard.GameCenterIdWithoutGroup + " is null");
					}
                    waitForLeaderboard = false;
                });

                while (waitForLeaderboard)
                {
                    yield return null;
                }
            }
        }

        protected override void ReportLeaderboardProgress()
        {
            StartCoroutine(ReportLeaderboardProgressCoroutine());
        }

        private System.Collections.IEnumerator ReportLeaderboardProgressCoroutine()
        {
            // need to yield to end of frame or we connect during loading scene and cause crashes (iOS) (might not be needed here, but added just in case)
            yield return null;

            GameCenterPlatform gcPlatform = UnityEngine.Social.Active as GameCenterPlatform;
            if (gcPlatform == null)
            {
                Logging.LogError("GameCenterAchievementsProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                yield break;
            }

            foreach (Leaderboard leaderboard in LeaderboardList)
            {
                Leaderboard localLeaderboard = leaderboard;
                Logging.Log("GameCenterAchievementsProvider: ReportProgressToProvider: reporting score for leaderboard " + localLeaderboard.GameCenterIdWithoutGroup);
                if (localLeaderboard.ReportScore)
                {
                    if (localLeaderboard.Score > 0L)
                    {
                        bool waitForLeaderboard = true;
                        UnityEngine.Social.Active.ReportScore(localLeaderboard.Score, localLeaderboard.GameCenterIdWithoutGroup, (bool success) =>
                        {
                            if (success)
                            {
                                localLeaderboard.ReportScore = false;
                                Logging.Log("GameCenterAchievementsProvider: ReportProgressToProvider: id=" + localLeaderboard.GameCenterIdWithoutGroup + ", score=" + localLeaderboard.Score);
                            }
                            else
                            {
                                Logging.LogWarning("GameCenterAchievementsProvider: ReportProgressToProvider: " + "ReportProgress: Failed to report score for leaderboard " + localLeaderboard.LeaderboardId + ", id = " + localLeaderboard.GameCenterIdWithoutGroup);
                            }
                            waitForLeaderboard = false;
                        });

                        while (waitForLeaderboard)
                        {
                            yield return null;
                        }

                        waitForLeaderboard = true;
                        UnityEngine.Social.Active.ReportScore(localLeaderboard.Score, localLeaderboard.GameCenterId, (bool success) =>
                        {
                            if (success)
                            {
                                localLeaderboard.ReportScore = false;
                                Logging.Log("GameCenterAchievementsProvider: ReportProgressToProvider: id=" + localLeaderboard.GameCenterId + ", score=" + localLeaderboard.Score);
                            }
                            else
                            {
                                Logging.LogWarning("GameCenterAchievementsProvider: ReportProgressToProvider: " + "ReportProgress: Failed to report score for leaderboard " + localLeaderboard.LeaderboardId + ", id = " + localLeaderboard.GameCenterId);
                            }
                            waitForLeaderboard = false;
                        });

                        while (waitForLeaderboard)
                        {
                            yield return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Once we get a list of available Achievement Descriptions from GameCenter, compare it to our local
        /// list of Achievements as matching pairs and call social load achievements.
        /// </summary>
        /// <param name='gameCenterAchievements'>
        /// Remote Game Center achievements.
        /// </param>
        private void OnLoadAchievementDescriptions( IAchievementDescription[] gameCenterAchievements )
        {
            GameCenterPlatform platform = UnityEngine.Social.Active as GameCenterPlatform;
            if (platform == null)
            {
                Logging.LogError("GameCenterAchievementsProvider: UnityEngine.Social.Active is not GameCenterPlatform");
                return;
            }

            Logging.Log("GameCenterAchievementsProvider: OnLoadAchievementDescriptions: loading " + gameCenterAchievements.Length + " achievements");

            bool recordMismatch = false;
            string error = "Achievement error report\n";
            HashSet<IAchievementDescription> foundGameCenterDescriptions = new HashSet<IAchievementDescription>();
			foreach( Achievement achievement in AchievementList )
			{
				bool foundMatchingDescription = false;		
				foreach( IAchievementDescription gameCenterDescription in gameCenterAchievements )
				{
                    if (achievement.CheckId(gameCenterDescription.id))
					{
                        foundMatchingDescription = true;
                        foundGameCenterDescriptions.Add(gameCenterDescription);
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
			if( foundGameCenterDescriptions.Count != gameCenterAchievements.Length )
			{
				foreach( IAchievementDescription gameCenterDescription in gameCenterAchievements )
				{
                    if (!foundGameCenterDescriptions.Contains(gameCenterDescription))
					{
                        recordMismatch = true;
                        error += "Could not find matching achievement for gamecenter achievement " + gameCenterDescription.id + "\n";
					}
				}
			}

            Logging.Log("GameCenterAchievementsProvider: OnLoadAchievementDescriptions: ours = " + foundGameCenterDescriptions.Count + " (gamecenter = " + gameCenterAchievements.Length + ")");

			if( recordMismatch )
			{
                Logging.LogWarning("GameCenterAchievementsProvider: OnLoadAchievementDescriptions: " + error);
			}
			
			else
			{
				UnityEngine.Social.Active.LoadAchievements( OnLoadAchievementProgress );
			}
		}

        /// <summary>
        /// Updates the local achievement state with matched remote achievement state.
        /// </summary>
        /// <param name='gameCenterAchievements'>
        /// Achievements from social media service.
        /// </param>
        private void OnLoadAchievementProgress( IAchievement[] gameCenterAchievements )
        {
            GameCenterPlatform platform = UnityEngine.Social.Active as GameCenterPlatform;
            if (platform == null)
            {
                Logging.LogError("GameCenterAchievementsProvider: OnLoadAchievementProgress: UnityEngine.Social.Active is not GameCenterPlatform");
                return;
            }

			foreach( IAchievement gameCenterAchievement in gameCenterAchievements )
            {
                Achievement achievement = FindAchievement(gameCenterAchievement.id);
				if( achievement != null )
				{
                    achievement.LoadProgress((float)gameCenterAchievement.percentCompleted, gameCenterAchievement.completed);
				}
			}
            Logging.Log("GameCenterAchievementsProvider: OnLoadAchievementProgress finished");
		}

        #endregion Methods (9)
	}
}
