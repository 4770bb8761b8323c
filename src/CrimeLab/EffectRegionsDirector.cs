/*
 * Eases a brightness value toward the combined scale of the registered regions that contain the
 * camera, and hands that value to the post-process manager.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CrimeLab
{
	public class EffectRegionsDirector :
		PostProcessDirector
	{
		public event Action<Action<RegionalPostProcInfo>> CallForRegions;

		// ---------------------------------------------------------------------

		[SerializeField]
		private float m_damping = 0.9f;

		private List<RegionalPostProcInfo> m_regions = new List<RegionalPostProcInfo>();

		private float m_value = 1.0f;

		public System.Collections.IEnumerator Start()
		{
			// Waits one frame, then asks subscribers to register their regions through the
			// callback.
			yield return null;
			var addToList =
				new Action<RegionalPostProcInfo>(region =>
			{
				this.m_regions.Add(region);
			});

			if (this.CallForRegions != null)
			{
				this.CallForRegions(addToList);
			}
		}

		public void Update()
		{
			float target = 1.0f;
			foreach (var zone in this.m_regions)
			{
				if (zone.ContainsCamera)
				{
					// Scales multiply, so 0.5 and 0.8 give a target of 0.4, and no containing
					// region leaves the target at 1.
					target *= zone.Scale;
				}
			}

			// Each frame covers a damping*deltaTime share of the remaining gap, so going from 1.0
			// toward 0.4 with dt 0.02 gives a step of -0.0108.
			var speed = (target - this.m_value) * this.m_damping * Time.deltaTime;
			this.m_value += speed;
		}

		public override void OnProcess(PostProcessManager manager)
		{
			manager.Modify("Brightness", this.m_value, offset: 0.0f);
		}
	}
}
