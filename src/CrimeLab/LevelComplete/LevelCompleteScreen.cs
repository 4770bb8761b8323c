/*
 * Level-complete screen. Setup fills the optional title, description and background, and Start
 * wires each button that is assigned. Continue runs a coroutine that shows the rating popup when
 * it should appear and waits for it to close before exiting to the default area. Quit exits to the
 * configured quit area, and the two share buttons open short-link URLs from the application
 * settings.
 */
using System.Collections;
using UnityEngine;
using Belviro;
using Belviro.Core;
using Belviro.Localisation;

namespace CrimeLab.LevelComplete {
	public class LevelCompleteScreen : MonoBehaviour {
		[SerializeField]
		UILabel m_title;

		[SerializeField]
		UILabel m_description;

		[SerializeField]
		UITexture m_background;

		[SerializeField]
		Collider m_continue;

		[SerializeField]
		Collider m_quit;

		[SerializeField]
		Collider m_twitter;

		[SerializeField]
		Collider m_facebook;

		[SerializeField]
		GameObject m_ratingPopupPrefab;
		[SerializeField]
		GameObject m_ratingPopupRoot;
		GameObject m_ratingPopupPrefabInstance;

		[SerializeField]
		GameArea m_quitScreen;

		public bool m_progressBarWhenSwitchingLevel = true;

		public void Setup(string titleKey, string descriptionKey, Texture background) {
			// Each widget is optional; the two strings are localisation keys, not display text.
			if (m_title != null)
				NGUILocaliser.Get(m_title).SetNamedTextKey(titleKey);

			if (m_description != null)
				NGUILocaliser.Get(m_description).SetNamedTextKey(descriptionKey);

			if (m_background != null)
				m_background.mainTexture = background;
		}

		/// <summary>
		/// Returns false without creating anything when the popup should not show or its prefab or
		/// root is missing, and true otherwise, which tells the caller whether to wait for
		/// closeHandler.
		/// </summary>
		bool ShowRatingPopupIfNeeded(RatingPopup.RatingPopupCloseHandler closeHandler) {
			if (!RatingPopup.ShouldShowRatingPopup()) {
				Belviro.Logging.Log("LevelCompleteScreen: RatingPopup already dismissed before");
				return false;
			}
			if (m_ratingPopupPrefab == null) {
				Belviro.Logging.Log("LevelCompleteScreen: m_ratingPopupPrefab == null");
				return false;
			}
			if (m_ratingPopupRoot == null) {
				Belviro.Logging.Log("LevelCompleteScreen: m_ratingPopupRoot == null");
				return false;
			}
			var rating_popup = RatingPopup.FactoryCreate(m_ratingPopupPrefab, m_ratingPopupRoot.transform);
			if (rating_popup != null) {
				m_ratingPopupPrefabInstance = rating_popup.gameObject;
				// On close the popup instance is destroyed before closeHandler runs.
				rating_popup.Initialise(() => {
					Destroy(m_ratingPopupPrefabInstance);
					m_ratingPopupPrefabInstance = null;
					if (closeHandler != null)
						closeHandler();
				});
			}
			return true;
		}

		public void Start() {
			// UI buttons
			if (m_continue != null) {
				UIEventListener.Get(m_continue.gameObject).onClick += a => {
					StartCoroutine(ShowRatingPopupIfNeededCoroutine());
				};
			}

			if (m_quit != null) {
				UIEventListener.Get(m_quit.gameObject).onClick += a => {
					GameAreaManager.Exit(m_quitScreen);
				};
			}

			if (m_twitter != null) {
				UIEventListener.Get(m_twitter.gameObject).onClick += a => {
					var settings = Belviro.Core.SingletonManager.Get<Belviro.ApplicationSettingsBehaviour>().ApplicationSettings;
					UnityEngine.Application.OpenURL(settings.TwitterSettings.ShortLinkUrl);
				};
			}

			if (m_facebook != null) {
				UIEventListener.Get(m_facebook.gameObject).onClick += a => {
					var settings = Belviro.Core.SingletonManager.Get<Belviro.ApplicationSettingsBehaviour>().ApplicationSettings;
					UnityEngine.Application.OpenURL(settings.FacebookSettings.ShortLinkUrl);
				};
			}
		}

		IEnumerator ShowRatingPopupIfNeededCoroutine() {
			bool waitingForRatingPopup = false;
			// The flag goes true only when the popup was shown, and its close handler sets it
			// false, which ends the per-frame wait. With no popup the loop is skipped and the exit
			// happens in the same frame.
			if (ShowRatingPopupIfNeeded(() => {
				waitingForRatingPopup = false;
			})) {
				waitingForRatingPopup = true;
			}
			while (waitingForRatingPopup) {
				yield return null;
			}
			// Pass null, because we're moving to the first vignettte
			GameAreaManager.Exit(null);
		}
	}
}
