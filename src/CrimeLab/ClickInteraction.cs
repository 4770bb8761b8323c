using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Fires the interaction when the target is clicked on.
	/// </summary>
	public class ClickInteraction : ClickInteractionBase
	{
		/// <summary>
		/// Use this for initialization.
		/// </summary>
		void Start()
		{
			SetupCollider(base.collider);
		}
	}
}
