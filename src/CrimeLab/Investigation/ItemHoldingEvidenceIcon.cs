/*
 * Hooks every collider under this object when Start runs and turns any UIEventListener click on
 * one of them into the parameterless Clicked event.
 */
using Belviro.SceneCapture;
using System;
using UnityEngine;

namespace CrimeLab.Investigation
{
	public class ItemHoldingEvidenceIcon : MonoBehaviour
	{
		#region EVENT
		
		public event Action Clicked = null;
		
		#endregion
		
		#region UNITY CALLBACK
		
		public void Start()
		{
			UIEventListener.VoidDelegate d = (GameObject go) =>
			{
				if (Clicked != null) { Clicked(); }
			};
			
			foreach (Collider c in GetComponentsInChildren<Collider>())
			{
				UIEventListener.Get(c.gameObject).onClick += d;
			}
		}
		
		#endregion

	}
}
