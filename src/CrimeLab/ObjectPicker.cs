/*
 * A singleton behaviour with empty start, pinch and tap handlers; destroying it only runs the base
 * cleanup.
 */
using UnityEngine;
using Belviro.Core;

namespace CrimeLab
{
	public class ObjectPicker : SingletonBehaviour
	{
		void Start()
		{
			
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		void OnPinch(PinchGesture gesture)
		{
		}

		void OnTap(TapGesture gesture)
		{
		}
	}
}
