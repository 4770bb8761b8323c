/*
 * Base for a score network's provider. Start is a coroutine that checks once a frame until the
 * subclass reports that authentication is complete, then logs the result and passes it to
 * OnAuthenticateComplete. Only when authenticated does it report each achievement not yet marked
 * as reported, then the leaderboards. Subclasses supply the state flags and the network calls, and
 * FindAchievement maps a network id back to its asset.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belviro.Achievements
{
	public enum AchievementProviderType
	{
		GameCenter,
		AmazonGameCircle,
	}

	/// <summary>
	/// A score network's achievements and leaderboards: once its social manager has finished logging in, the subclass loads
	/// the remote progress, and what has not been reported yet is reported.
	/// </summary>
	public abstract class AchievementProviderBase : MonoBehaviour
	{
		[SerializeField]
		private Achievement[] m_achievements = new Achievement[0];

		[SerializeField]
		private Leaderboard[] m_leaderboards = new Leaderboard[0];

		protected abstract string ProviderName { get; }

		public abstract AchievementProviderType AchievementProviderTypeType { get; }

		protected abstract bool IsAutenticated { get; }

		protected abstract bool IsAutenticationComplete { get; }

		protected IEnumerable<Achievement> AchievementList { get { return m_achievements; } }

		protected IEnumerable<Leaderboard> LeaderboardList { get { return m_leaderboards; } }

		public abstract void ShowAchievements();

		public abstract void ShowLeaderboards(string context);

		public abstract void OnAuthenticateComplete(bool success);

		protected abstract void ReportProgressToProvider(Achievement achievement);

		protected abstract void ReportProgressToProvider(Leaderboard leaderboard);

		/// <summary>
		/// Reports every leaderboard whatever its ReportScore flag; subclasses may override this to
		/// filter.
		/// </summary>
		protected virtual void ReportLeaderboardProgress()
		{
			foreach (Leaderboard leaderboard in m_leaderboards)
			{
				ReportProgressToProvider(leaderboard);
			}
		}

		protected Achievement FindAchievement(string socialId)
		{
			// The first asset whose CheckId matches any of its ids, or null when none does.
			return m_achievements.FirstOrDefault(achievement => achievement.CheckId(socialId));
		}

		private IEnumerator Start()
		{
			// If authentication never completes, this loop keeps waiting and nothing is reported.
			while (!IsAutenticationComplete)
			{
				yield return null;
			}

			Logging.Log(ProviderName + ": authentication complete, authenticated = " + IsAutenticated);
			OnAuthenticateComplete(IsAutenticated);
			if (IsAutenticated)
			{
				foreach (Achievement achievement in m_achievements.Where(achievement => !achievement.IsReported))
				{
					ReportProgressToProvider(achievement);
				}
				ReportLeaderboardProgress();
			}
		}
	}
}
