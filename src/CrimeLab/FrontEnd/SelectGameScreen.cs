using UnityEngine;
using Belviro.Core;
using Belviro.Localisation;
using CrimeLab.Frontend;

namespace CrimeLab.FrontEnd
{
	/// <summary>
	/// The front end's first screen: a view of each save slot (choosing one makes it current and opens the level select,
	/// deleting one empties it), the options menu with its credits and debug level select, and the language buttons.
	/// </summary>
	public class SelectGameScreen : MenuScreenLogic
	{
		[SerializeField] private SaveSlotView	m_slotPrefab;
		[SerializeField] private UIGrid			m_slotGrid;
		[SerializeField] private OptionsMenu	m_optionsMenu;
		[SerializeField] private Options		m_levelSelect;
		[SerializeField] private Options		m_credits;

		private LocalisationBehaviour			m_localisation;

		protected override void Start()
		{
			base.Start();

			m_optionsMenu.Setup(SingletonManager.Get<GameDataStoreManager>());
			m_optionsMenu.Credits			+= () => m_credits.Open(m_root, this);
			m_optionsMenu.DebugLevelSelect	+= () => m_levelSelect.Open(m_root, this);

			foreach (Language language in GetComponentsInChildren<Language>(true))
			{
				Language chosen = language;
				UIEventListener.Get(language.gameObject).onClick += a => m_localisation.SetLocale(chosen.Locale.ToString());
			}
		}

		private void OnEnable()
		{
			m_localisation = SingletonManager.Get<LocalisationBehaviour>();
			m_localisation.LocaleChanged += ShowSlots;
			ShowSlots();
		}

		private void OnDisable()
		{
			m_localisation.LocaleChanged -= ShowSlots;
		}

		private void ShowSlots()
		{
			foreach (SaveSlotView old in m_slotGrid.GetComponentsInChildren<SaveSlotView>())
			{
				old.gameObject.SetActive(false);
				Destroy(old.gameObject);
			}

			GameDataStoreManager dataMan = SingletonManager.Get<GameDataStoreManager>();
			foreach (GameDataStore slot in dataMan.Slots)
			{
				GameDataStore store			= slot;
				SaveSlotView view			= Instantiate(m_slotPrefab) as SaveSlotView;
				view.transform.parent		= m_slotGrid.transform;
				view.transform.localScale	= Vector3.one;
				view.Setup(store);

				view.Clicked		+= () => { dataMan.SelectSlot(store); m_levelSelect.Open(m_root, this); };
				view.ClickedDelete	+= () => { store.Delete(); ShowSlots(); };
			}

			m_slotGrid.Reposition();
		}
	}
}
