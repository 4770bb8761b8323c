/*
 * Checks each object dropped onto, or entering, a clue slot and throws a BadDropException unless
 * its parent is the drag-drop root or null. Because the checks hang off the slots, they are
 * attached again each time the ClueMatcher rebuilds its slots.
 */
using UnityEngine;
using Belviro;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueMatcherCheckClueDrags : MonoBehaviour 
	{
		[SerializeField]
		private UIDragDropRoot m_dragDropRoot;
		
		void Start()
		{
			var cm = GetComponent<ClueMatcher>();
			System.Action makeSlotChecks = () => 
			{
				AttachSlotChecks(cm.QuestionClueSlots);
			};

			cm.ClueSlotsRecreated += makeSlotChecks;

			// Covers slots that already exist at Start, since the event only fires on later
			// rebuilds.
			if(cm.QuestionClueSlots != null)
			{
				makeSlotChecks();
			}
		}

		private void AttachSlotChecks(QuestionClueSlots slots)
		{
			foreach(var slot in slots.QuestionClueSlotCollection)
			{
				slot.ClueSlot.GameObjectDropped += CheckObjectIsClone;
				slot.ClueSlot.GameObjectEntered += CheckObjectIsClone;
			}
		}
		
		private void CheckObjectIsClone(GameObject obj)
		{		
			var root = m_dragDropRoot.transform;
			var parent = obj.transform.parent;
			
			Logging.Log (string.Format(@"Check Transforms:  Dropped item has parent ""{0}"", comparing to ""{1}""", !parent ? "(null)" : parent.name, root.name));

			// Accepted parents are the drag-drop root or no parent at all.
			bool clean = parent == root;
			clean |= parent == null;
			if(!clean) // dragdroproot seems to use null parenting... 
			{
				throw new ClueSlot.BadDropException (this, "Wrong parent (not a clone?)");
			}			
		}
	}
}
