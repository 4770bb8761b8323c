/*
 * Marks the current save slot completed and saves it on start, then exits the game area when the
 * credits' back button is clicked.
 */
using UnityEngine;
using Belviro;
using Belviro.Core;
using Belviro.Localisation;
using CrimeLab.Frontend;

namespace CrimeLab.LevelComplete {
	public class EndCreditsScreen : MonoBehaviour {
		[SerializeField]
		Credits m_credits;

		void Start() {
			GameDataStore slot = SingletonManager.Get<GameDataStoreManager>().CurrentSlot;
			slot.Data.m_isCompleted = true;
			slot.Save();

			m_credits.GetComponent<BackButton>().Clicked += () => {
				GameAreaManager.Exit(null);
			};
		}
	}
}
