using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A lab chat call as data: its direction, caller, messages in order, and whether it ends without a hang-up.
	/// </summary>
	public class LabChatExchange : ScriptableObject
	{
		[SerializeField]
		private LabChatCallDirection m_direction;

		[SerializeField]
		private Dialog.Participant m_callerID;

		[SerializeField]
		private LabChatMessage[] m_messages = new LabChatMessage[0];

		[SerializeField]
		private bool m_dontHangup;

		public LabChatCallDirection Direction
		{
			get { return m_direction; }
		}

		public Dialog.Participant CallerID
		{
			get { return m_callerID; }
		}

		public LabChatMessage[] Messages
		{
			get { return m_messages; }
		}

		public bool DontHangup
		{
			get { return m_dontHangup; }
		}
	}
}
