/*
 * Locks the configured navigation camera point when fired and logs its name, finishing in the same
 * step.
 */
using UnityEngine;
using System.Collections;
using Fabric;

namespace CrimeLab
{
	public class LockNavigationPointReaction : Reaction
	{
		public CameraPointBehaviour m_navPointCamera;
		
		protected override IEnumerator _React()
		{
			m_navPointCamera.Locked = true;
			Belviro.Logging.Log(string.Format("Locking navigation to \"{0}\"", m_navPointCamera.name));
			yield break;
		}
	}
}
