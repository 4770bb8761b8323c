/*
 * Base class for menu screens. Start records the UI camera as root, can hide the previous screen,
 * wires the close button to save the current slot and close, and caches the slot's data once the
 * store is ready. Close shows the previous screen again and destroys this one.
 */
using System.Collections;
using UnityEngine;
using Belviro;
using Belviro.Core;
using Fabric;

namespace CrimeLab.FrontEnd
{
	public class MenuScreenLogic : MonoBehaviour
	{
		[SerializeField]	UIButton m_closeScreenButton;
		[HideInInspector]	public MenuScreenLogic m_previous;
		[SerializeField]	protected bool m_disablePreviousOnActivate	= false;

		protected GameData				m_gameData;
		protected GameDataStoreManager	m_dataManager;
		protected Transform				m_root;

		protected virtual void Start()
		{
			m_root = UICamera.mainCamera.transform;

			if (m_previous && m_disablePreviousOnActivate)
				m_previous.gameObject.SetActive(false);

			if (m_closeScreenButton)
				m_closeScreenButton.onClick.Add(new EventDelegate(() => { m_dataManager.CurrentSlot.Save(); Close(); }));

			StartCoroutine(CacheDataReference());
		}

		/// <summary>
		/// Polls each frame until the store reports ready and has a current slot. m_gameData stays
		/// null until then.
		/// </summary>
		private IEnumerator CacheDataReference()
		{
			m_dataManager = SingletonManager.Get<GameDataStoreManager>();

			while (m_dataManager.IsReady == false)
			{
				yield return null;
			}

			while (m_dataManager.CurrentSlot == null)
			{
				yield return null;
			}

			m_gameData = m_dataManager.CurrentSlot.Data;
			yield return null;
		}

		public void Close()
		{
			if (m_previous && m_disablePreviousOnActivate)
				m_previous.gameObject.SetActive(true);

			Destroy(gameObject);
		}
	}
}
