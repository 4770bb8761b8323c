/*
 * Shows a level's title, synopsis and preview in a slot, and passes that level on when the slot is
 * chosen. LoadLevel refuses until SetData has stored a level.
 */
using UnityEngine;
using Belviro;
using Belviro.Core;
using Belviro.Localisation;

namespace CrimeLab.FrontEnd
{
	public class DisplayLevelData : MonoBehaviour
	{
		[SerializeField] private UILabel	m_levelTitleLabel;
		[SerializeField] private UILabel	m_levelDescriptionLabel;
		[SerializeField] private UITexture	m_levelPreviewTexture;

		private GameLevelArea	m_levelData;	// Info for the selected level
		private bool			m_levelLocked;


		/// <summary>
		/// Returns false when no level is stored or it is locked. Otherwise it hands the stored
		/// level to the game area manager's ExitScreen and returns true.
		/// </summary>
		public bool LoadLevel()
		{
			if (m_levelLocked == false && m_levelData != null)
			{
				SingletonManager.Get<GameAreaManager>().ExitScreen(m_levelData);
				return true;
			}
			else
			{
				return false;
			}
		}

		public void SetData(GameLevelArea data)
		{
			m_levelTitleLabel.GetComponent<NGUILocaliser>().SetNamedTextKey(data.m_levelTitle);
			m_levelDescriptionLabel.GetComponent<NGUILocaliser>().SetNamedTextKey(data.m_levelSynopsis);

			m_levelPreviewTexture.mainTexture = data.m_levelPreview;
			
			m_levelData = data;
			m_levelLocked = false;
		}

		public void DisableText()
		{

		}

		public void EnableText()
		{

		}
	}
}
