/*
 * Fires the serialized compound reaction when this object is pressed down, and ignores the
 * release.
 */
using Fabric;
using Belviro;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMAtcher  
{
	public class ClueViewReactionDriver : MonoBehaviour 
	{
		[SerializeField] CompoundReaction m_touched;
		 
		void Start() 
		{
			var evts = UIEventListener.Get(gameObject);

			evts.onPress += (go, down) =>
				{
					if (down) m_touched.Fire(this);
				}; 
		} 
	}
}
