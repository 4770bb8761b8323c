// SKELETON(postprocess): a trigger volume for regional post-processing: raises Entered when the camera enters it and Exited when it leaves.
using System;
using UnityEngine;

namespace CrimeLab
{
	public class EffectRegion : MonoBehaviour
	{
		public event Action Entered;

		public event Action Exited;
	}
}
