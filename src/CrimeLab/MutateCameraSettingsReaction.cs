/*
 * Replaces a camera point's settings with the configured ones when fired, then completes after one
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace CrimeLab
{
	public class MutateCameraSettingsReaction : Reaction
	{
		[SerializeField]
		CameraPointBehaviour m_cameraPoint;

		[SerializeField] 
		CameraSettings m_newSettings;
		

		protected override IEnumerator _React()
		{
			m_cameraPoint._cameraSettings = m_newSettings;
			yield return null;
		}
	}
}
