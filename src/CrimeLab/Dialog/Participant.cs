using UnityEngine;

namespace CrimeLab.Dialog
{
	/// <summary>
	/// A party in a dialog or lab chat (matched by reference to its message view); m_name is its localisation key.
	/// </summary>
	public class Participant : ScriptableObject
	{
		public string m_name;
	}
}
