using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A trigger volume for regional post-processing: raises Entered when the camera's body enters it and Exited when it leaves.
	/// </summary>
	public class EffectRegion : MonoBehaviour
	{
		public event Action Entered;

		public event Action Exited;

		void OnTriggerEnter(Collider other)
		{
			if (Entered != null)
			{
				Entered();
			}
		}

		void OnTriggerExit(Collider other)
		{
			if (Exited != null)
			{
				Exited();
			}
		}
	}
}
