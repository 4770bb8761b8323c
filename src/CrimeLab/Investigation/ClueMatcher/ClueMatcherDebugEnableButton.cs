/*
 * Toggles a debug clue matcher. A click spawns one from the prefab under the spawn point when none
 * exists, and otherwise destroys the existing one.
 */
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueMatcherDebugEnableButton : MonoBehaviour 
	{
		[SerializeField]
		private ClueMatcher m_prefab;
		
		[SerializeField]
		private Transform m_spawnPoint;

		private ClueMatcher m_instance;
		
		public void Start()
		{
			var button = UIEventListener.Get(gameObject);
			button.onClick += (a) => 
			{
				// Unity's null check treats a destroyed instance as null, so the next click after
				// a destroy spawns a new one.
				if(m_instance == null)
				{
					var clueMatcher = Instantiate(m_prefab) as ClueMatcher;
					clueMatcher.transform.parent = m_spawnPoint;
					clueMatcher.transform.localScale = Vector3.one;
					clueMatcher.transform.localPosition = Vector3.zero;
					m_instance = clueMatcher;
				}
				else
				{
					Destroy(m_instance.gameObject);
				}
			};
		}
	}
}
