using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// The button that pauses the game's animations; clicking it again resumes them.
	/// </summary>
	public class PauseButton : MonoBehaviour
	{
		public static bool IsPaused { get; private set; }

		private void OnClick()
		{
			IsPaused = !IsPaused;
		}

		private void OnDisable()
		{
			IsPaused = false;
		}
	}
}
