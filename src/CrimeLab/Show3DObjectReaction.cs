using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Shows a 3D object (a monologue) through the level's _3DObjectManager and completes once it is dismissed.
	/// </summary>
	public class Show3DObjectReaction : Reaction
	{
		[SerializeField]
		private GameObject m_object;

		protected override IEnumerator _React()
		{
			yield return GameSpecificGlobals.GameGlobals.m_3dguiManager.Show(this, m_object);
		}
	}
}
