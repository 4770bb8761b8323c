/*
 * Instantiates the level-complete screen prefab under a given parent on start and passes it this
 * level's title and description keys and its background texture.
 */
using UnityEngine;
using Belviro;
using Belviro.Core;
using Belviro.Localisation;

namespace CrimeLab.LevelComplete {
	public class LevelCompleteInfo : MonoBehaviour {
		LevelCompleteScreen m_levelCompleteScreenInstance;
		[SerializeField]
		string m_title;

		[SerializeField]
		string m_description;

		[SerializeField]
		Texture m_backgroundTexture;

		[SerializeField]
		LevelCompleteScreen m_screenPrefab;

		[SerializeField]
		Transform m_screenPrefabParent;

		void Start() {
			m_levelCompleteScreenInstance = Instantiate(m_screenPrefab) as LevelCompleteScreen;
			m_levelCompleteScreenInstance.transform.parent = m_screenPrefabParent.transform;
			// Reset the local transform so the new screen sits at the parent's origin at unit
			// scale, whatever the prefab's own values.
			m_levelCompleteScreenInstance.transform.localPosition = Vector3.zero;
			m_levelCompleteScreenInstance.transform.localScale = Vector3.one;
			m_levelCompleteScreenInstance.Setup(m_title, m_description, m_backgroundTexture);
		}
	}
}
