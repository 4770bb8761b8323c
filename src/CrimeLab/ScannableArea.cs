// SKELETON(inspector): an area of an inspected item the player holds on to scan: after scanDelay it raises Scanning (the evidence found there or null, and whether that evidence is incomplete) and StoppedScan on an early release.
using System;
using CrimeLab.Investigation;
using UnityEngine;

namespace CrimeLab
{
	public class ScannableArea : MonoBehaviour
	{
		public event Action<Evidence, bool> Scanning;

		public event Action StoppedScan;

		/// <summary>
		/// Seconds a press must last before a scan starts; a tutorial sets it to 0.
		/// </summary>
		public static float scanDelay
		{
			get { throw new System.NotImplementedException("skeleton"); }
			set { throw new System.NotImplementedException("skeleton"); }
		}
	}
}
