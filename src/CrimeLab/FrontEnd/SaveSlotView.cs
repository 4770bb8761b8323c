/*
 * Fills one save-slot entry from a GameDataStore and turns clicks on its name label and delete
 * button into the Clicked and ClickedDelete events. Setup does all the work: it renames the
 * GameObject after the slot, writes the slot title and a last-save text, then either hooks up or
 * destroys the delete button. The last-save text is a new-game message, a completed message, or a
 * localised local date and time.
 */
using UnityEngine;
using Belviro;
using Belviro.Core;
using Belviro.Localisation;
using CrimeLab.i18n;

namespace CrimeLab.FrontEnd
{
	public class SaveSlotView : MonoBehaviour
	{
		/// <summary>
		/// Raised when Clicked
		/// </summary>
		public event System.Action Clicked;

		/// <summary>
		/// Raised when the delete button is clicked
		/// </summary>
		public event System.Action ClickedDelete;


		[SerializeField] private UILabel	m_slotName;
		[SerializeField] private UILabel	m_modificationTime;			
		[SerializeField] private Collider	m_deleteButton;

		/// <summary>
		/// Returns whatever SetupName wrote, so it only holds the localised slot title after Setup
		/// has run.
		/// </summary>
		public string GameName
		{
			get { return m_slotName.text; }
		}

		public void Setup(GameDataStore store)
		{
			name = string.Format("SaveSlotView for slot {0}", store.Slot);
			SetupName(store);
			SetupDelete(store);
		}

		private void SetupName(GameDataStore store)
		{
			if(m_slotName == null)
			{
				return;
			}

			var localisation	= SingletonManager.Get<LocalisationBehaviour>();
			// Slots are zero-based, so slot 0 is shown with the number 1.
			string text = localisation.GetFormattedText("FrontEnd_SelectGameScreen_GameN", store.Slot + 1);
			m_slotName.text	= text;

			SetupLastSaveTime(store);

			// The click hook is attached only when the label exists, because the early return
			// above skips it.
			UIEventListener.Get(m_slotName.gameObject).onClick += delegate(GameObject a)
			{
				Logging.Log("SaveSlot Clicked");

				if (Clicked != null)
				{
					Clicked();
				}
			};
		}

		private void SetupLastSaveTime(GameDataStore store)
		{
			if (m_modificationTime == null)
			{
				return;
			}
					
			LocalisationBehaviour localisation = SingletonManager.Get<LocalisationBehaviour>();

			string time = null;
			// A new game takes priority over completion, so only a save that is neither new nor
			// completed shows a date.
			bool justStarted = store.Data.m_isNew;
			if (justStarted)
			{
				time = localisation.GetText("FrontEnd_SelectGameScreen_NewGame");
			}
			else if (store.Data.m_isCompleted)
			{
				time = localisation.GetText("FrontEnd_SelectGameScreen_GameComplete");
			}
			else
			{
				// LastModified is in UTC, so add the local timezone offset for this date
				System.DateTime local = store.LastModified + System.TimeZone.CurrentTimeZone.GetUtcOffset(store.LastModified);

				int		year	= local.Year;
				string	month	= GetMonthName(local.Month);
				int		day		= local.Day;
				int		hour	= local.Hour;
				int		minute	= local.Minute;

				time = localisation.GetFormattedText("FrontEnd_SelectGameScreen_DateAndTime", year, month, day, hour, minute);
			}

			m_modificationTime.text = time;
		}

		private string GetMonthName(int month)
		{
			// D2 pads the month to two digits, so March (3) looks up the key ending in Month03.
			string format	= string.Format("FrontEnd_SelectGameScreen_Month{0:D2}", month);
			return EZi18n.Get(format);
		}


		private void SetupDelete(GameDataStore store)
		{
			// Only a new game that is not completed loses its button. Every other save keeps it,
			// and clicking it raises ClickedDelete.
			if (store.Data.m_isNew & !store.Data.m_isCompleted)
			{
				// Do not display a delete button for new games
				Destroy(m_deleteButton.gameObject);
			}
			else
			{
				UIEventListener.Get(m_deleteButton.gameObject).onClick += delegate(GameObject a)
				{
					if (ClickedDelete != null)
					{
						ClickedDelete();
					}
				};
			}
		}
	}
}
