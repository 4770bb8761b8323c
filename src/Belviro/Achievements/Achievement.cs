using UnityEngine;

namespace Belviro.Achievements
{
	/// <summary>
	/// An achievement (a data asset): its ids on each score network and the player's progress towards it, 0 to 1.
	/// </summary>
	public class Achievement : ScriptableObject
	{
		[SerializeField]
		private string m_achievementId;

		[SerializeField]
		private string m_gameCenterId;

		[SerializeField]
		private string m_gameCircleId;

		[SerializeField]
		private bool m_isHidden;

		[SerializeField]
		private float m_progress;

		public string AchievementId { get { return m_achievementId; } }

		/// <summary>
		/// The Game Center id, in the app group ("grp." and the id) when it is shared between apps.
		/// </summary>
		public string GameCenterId { get { return m_gameCenterId; } }

		public string GameCenterIdWithoutGroup { get { return Leaderboard.WithoutGroup(m_gameCenterId); } }

		public string GameCircleId { get { return m_gameCircleId; } }

		public bool IsHidden { get { return m_isHidden; } }

		public float Progress { get { return m_progress; } }

		public bool SocialLinkFound { get; set; }

		/// <summary>
		/// True once the score network has taken the progress.
		/// </summary>
		public bool IsReported { get; private set; }

		public void HasReported(bool completed)
		{
			IsReported = true;
		}

		/// <summary>
		/// Takes the progress the score network holds (in percent) when it is further on.
		/// </summary>
		public void LoadProgress(float percentCompleted, bool completed)
		{
			m_progress = Mathf.Max(m_progress, completed ? 1f : percentCompleted / 100f);
		}

		public bool CheckId(string socialId)
		{
			return socialId == m_achievementId || socialId == m_gameCenterId || socialId == GameCenterIdWithoutGroup || socialId == m_gameCircleId;
		}
	}
}
