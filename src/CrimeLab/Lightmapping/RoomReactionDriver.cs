/*
 * Fires one of four reactions when the Room on the same object switches. One pair covers any
 * switch and the other covers user switches, and within each pair the choice depends on whether
 * the room is now on its default state.
 */
using UnityEngine;
using Belviro;

namespace CrimeLab.Lightmapping {
	public class RoomReactionDriver : MonoBehaviour {
		
		[SerializeField]
		CompoundReaction m_goneToDefault;
		
		[SerializeField]
		CompoundReaction m_goneToOther;
		
		[SerializeField]
		CompoundReaction m_goneToDefaultByUser;
		
		[SerializeField]
		CompoundReaction m_goneToOtherByUser;
		
		public void Start() {
			var r = GetComponent<Room>();
			r.Switched += () => {
				if (r.IsOnDefaultNow) {
					ReactionDriver.Fire(m_goneToDefault, this);
				} else {
					ReactionDriver.Fire(m_goneToOther, this);
				}
			};
			
			r.SwitchedByUser += () => {
				if (r.IsOnDefaultNow) {
					ReactionDriver.Fire(m_goneToDefaultByUser, this);
				} else {
					ReactionDriver.Fire(m_goneToOtherByUser, this);
				}
			};
		}
	}
}
