using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Belviro.PlayerPrefs;
using UnityEngine;

namespace Belviro.Core
{
	/// <summary>
	/// The service that holds the save slots (read once the preferences service is ready) and the current one (the first until
	/// the player chooses), writes the current slot when a scene loads, and restores the scene's captured state.
	/// </summary>
	public class GameDataStoreManager : SingletonBehaviour
	{
		private const string c_volumeKey = "GameData.Volume";

		[SerializeField]
		private int m_slotCount = 3;

		public List<GameDataStore> Slots { get; private set; }

		public GameDataStore CurrentSlot { get; private set; }

		/// <summary>
		/// The volume set in the options, kept for the device whichever slot is played.
		/// </summary>
		public float Volume
		{
			get
			{
				float volume;
				string kept = SingletonManager.Get<PlayerPrefsManager>().GetString(c_volumeKey);
				return float.TryParse(kept, NumberStyles.Float, CultureInfo.InvariantCulture, out volume) ? volume : 1f;
			}
			set
			{
				var prefs = SingletonManager.Get<PlayerPrefsManager>();
				prefs.SetString(c_volumeKey, value.ToString("R", CultureInfo.InvariantCulture));
				prefs.Save();
			}
		}

		public override IEnumerator CoroutineInitialise()
		{
			WaitingFor.SetIsWaitingFor<PlayerPrefsManager>();
			while (!SingletonManager.IsReady<PlayerPrefsManager>())
			{
				yield return null;
			}

			Slots = new List<GameDataStore>();
			for (int slot = 0; slot < m_slotCount; ++slot)
			{
				Slots.Add(new GameDataStore(slot));
			}
			CurrentSlot = Slots[0];
			IsReady = true;
			yield break;
		}

		/// <summary>
		/// Makes the slot the current one: the game played from now on is kept in it.
		/// </summary>
		public void SelectSlot(GameDataStore slot)
		{
			CurrentSlot = slot;
			slot.Data.m_isNew = false;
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
