using UnityEngine;

namespace Belviro.Achievements
{
	/// <summary>
	/// A leaderboard (a data asset): its ids on each score network and the player's score, with whether it is still to report.
	/// </summary>
	public class Leaderboard : ScriptableObject
	{
		private const string c_groupPrefix = "grp.";

		[SerializeField]
		private string m_leaderboardId;

		[SerializeField]
		private string m_gameCenterId;

		[SerializeField]
		private string m_gameCircleId;

		[SerializeField]
		private long m_score;

		[SerializeField]
		private bool m_reportScore;

		public string LeaderboardId { get { return m_leaderboardId; } }

		public string GameCenterId { get { return m_gameCenterId; } }

		public string GameCenterIdWithoutGroup { get { return WithoutGroup(m_gameCenterId); } }

		public string GameCircleId { get { return m_gameCircleId; } }

		public long Score { get { return m_score; } }

		public bool ReportScore
		{
			get { return m_reportScore; }
			set { m_reportScore = value; }
		}

		internal static string WithoutGroup(string gameCenterId)
		{
			return gameCenterId != null && gameCenterId.StartsWith(c_groupPrefix) ? gameCenterId.Substring(c_groupPrefix.Length) : gameCenterId;
		}
	}
}
