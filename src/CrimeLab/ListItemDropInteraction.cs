/*
 * Turns the base item-drop interaction's enable and disable steps into toggling every GameObject
 * in an inspector-assigned pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CrimeLab
{
	public class ListItemDropInteraction : ItemDropInteraction
	{
		public List<GameObject> m_objectPool;

		/// <summary>
		/// Start runs only Init and does not call base.Start.
		/// </summary>
		protected override void Start()
		{
			Init();
		}

		protected override void EnableCorrectObjects()
		{
			foreach(GameObject gO in m_objectPool)
			{
				gO.SetActive(true);
			}
		}
		
		protected override void DisableCorrectObjects()
		{
			foreach (GameObject gO in m_objectPool)
			{
				gO.SetActive(false);
			}
		}
	}
}
