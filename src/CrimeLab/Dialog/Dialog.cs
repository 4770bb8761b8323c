// SKELETON(labchat): a dialog (hint) to show the player; whoever shows it raises Viewing.
using System;
using UnityEngine;

namespace CrimeLab.Dialog
{
	public class Dialog : ScriptableObject
	{
		public event Action Viewing;
	}
}
