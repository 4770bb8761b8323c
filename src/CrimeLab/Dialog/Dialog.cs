using System;
using UnityEngine;

namespace CrimeLab.Dialog
{
	/// <summary>
	/// A dialog to show the player: lines said by participants, in order. Viewing is raised when it is shown.
	/// </summary>
	public class Dialog : ScriptableObject
	{
		[Serializable]
		public class Line
		{
			public Participant m_participant;
			public string m_text = string.Empty; // localisation key
		}

		[SerializeField]
		Line[] m_lines = new Line[0];

		public event Action Viewing;

		public Line[] Lines
		{
			get { return m_lines; }
		}

		public void NotifyViewing()
		{
			if (Viewing != null)
			{
				Viewing();
			}
		}
	}
}
