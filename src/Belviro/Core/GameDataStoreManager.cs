using System.Collections;

namespace Belviro.Core
{
	/// <summary>
	/// The service that holds the current save slot, writes it when a scene loads, and restores the scene's captured state.
	/// </summary>
	public class GameDataStoreManager : SingletonBehaviour
	{
		public GameDataStore CurrentSlot { get; private set; }

		public override IEnumerator CoroutineInitialise()
		{
			CurrentSlot = new GameDataStore(0);
			IsReady = true;
			yield break;
		}

		private void OnLevelWasLoaded(int level)
		{
			if (CurrentSlot != null)
			{
				CurrentSlot.Save();
			}
			StartCoroutine(Belviro.SceneCapture.SceneCapture.RestoreScene());
		}
	}
}
