/*
 * Plays the serialized reactions off a sibling ClueSlot's events: dropping a non-null clue fires
 * the dropped reaction, and each viewing change fires accepted or dismissed depending on whether
 * the slot now holds a clue.
 */
using Fabric;
using Belviro;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueSlotReactionDriver : MonoBehaviour 
	{
		[SerializeField] CompoundReaction m_clueViewDropped;
		[SerializeField] CompoundReaction m_clueViewAccepted;
		[SerializeField] CompoundReaction m_clueViewDismissed;

		public void Start()
		{
			var slot = GetComponent<ClueSlot>();
			slot.ClueDropped += clue => 
			{
				if (clue != null)
				{
					m_clueViewDropped.Fire(this); 
				}
			};
            slot.ClueViewingChanged += () =>
			{
				var c = slot.Clue;
				if (c != null)
				{
					m_clueViewAccepted.Fire(this);
				}
				else
				{
					m_clueViewDismissed.Fire(this);
				}
			};
		}
	}
}
