/*
 * Builds the level select list. One slot is spawned into a grid for each configured level and
 * filled with that level's data, then the grid is laid out and the screen's options are created.
 */
using UnityEngine;
using System.Collections.Generic;
using Belviro;
using Fabric;
using CrimeLab.i18n;
using EZi18n = Belviro.Localisation.LocalisationBehaviour;

namespace CrimeLab.FrontEnd
{
	[System.Serializable]
	class MainOptions : Options
	{

	};

	public class LevelSelectScreen : MenuScreenLogic
	{
		[SerializeField] List<GameLevelArea>	m_levelData;
		[SerializeField] GameObject				m_levelUIPrefab;
		[SerializeField] UIGrid					m_scrollviewContainer;
		[SerializeField] MainOptions			m_options;

		protected override void Start()
		{
			base.Start();

			foreach (GameLevelArea gameLevel in m_levelData)
			{
				GameObject newLevelSlot		= Instantiate(m_levelUIPrefab) as GameObject;
				newLevelSlot.transform.parent		= m_scrollviewContainer.transform;
				// Setting the parent keeps world scale, so local scale is reset to fit the grid.
				newLevelSlot.transform.localScale	= Vector3.one;

				DisplayLevelData levelData = newLevelSlot.GetComponentInChildren<DisplayLevelData>();
				levelData.SetData(gameLevel);
			}

			m_scrollviewContainer.Reposition();

			// m_root is set by base.Start, so base.Start must run before this call.
			m_options.Create(m_root, this);
		}
	}
}
