using System.Collections;
using UnityEngine;

namespace CrimeLab.Investigation
{
	/// <summary>
	/// A device-info panel shown after a lab chat: its panel prefab, shown until the player clicks it away.
	/// </summary>
	public class DeviceInfoPanelData : ScriptableObject
	{
		[SerializeField]
		LabChatButton m_panel;

		public static IEnumerator Show(DeviceInfoPanelData data)
		{
			var panel = Instantiate(data.m_panel) as LabChatButton;
			yield return panel.AwaitClick(true);
			Destroy(panel.gameObject);
		}
	}
}
