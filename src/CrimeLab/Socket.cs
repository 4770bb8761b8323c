/*
 * Base for drop targets that hold a Key item and a drop reaction. OnItemDrop returns false here,
 * and subclasses override it.
 */
using UnityEngine;

namespace CrimeLab
{
	public class Socket : MonoBehaviour
	{
		[SerializeField]
		protected Reaction m_dropReaction;
		protected InventoryItem Key;
		
		protected virtual void Start()
		{

		}

		public virtual bool OnItemDrop (InventoryItem dropped)
		{
			return false;
		}
		
		/// <summary>
		/// The comparison uses == between the stored Key and the item being dropped.
		/// </summary>
		public bool isCorrectKey (InventoryItem keyOver)
		{
			return (Key==keyOver);

		}
	}
	
}
