// SKELETON(labchat): the data of a device-info panel shown after a lab chat; Show displays the panel and ends when the player dismisses it.
using System.Collections;
using UnityEngine;

namespace CrimeLab.Investigation
{
	public class DeviceInfoPanelData : ScriptableObject
	{
		public static IEnumerator Show(DeviceInfoPanelData data)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
