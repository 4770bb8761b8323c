using System;
using System.Collections;
using CrimeLab.Investigation;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// An area of an inspected item the player holds on to scan: Scanning once the press lasts scanDelay, StoppedScan at its end.
	/// </summary>
	public class ScannableArea : MonoBehaviour
	{
		[SerializeField]
		private Evidence m_evidence;

		[SerializeField]
		private bool m_inCompleteEvidence;

		private bool m_scanning;

		public event Action<Evidence, bool> Scanning;

		public event Action StoppedScan;

		/// <summary>
		/// Seconds a press must last before a scan starts; a tutorial sets it to 0.
		/// </summary>
		public static float scanDelay = 0.3f;

		private void OnPress(bool pressed)
		{
			if (!enabled)
			{
				return;
			}
			StopCoroutine("Scan");
			if (pressed)
			{
				StartCoroutine("Scan");
			}
			else if (m_scanning)
			{
				m_scanning = false;
				if (StoppedScan != null)
				{
					StoppedScan();
				}
			}
		}

		private IEnumerator Scan()
		{
			yield return new WaitForSeconds(scanDelay);
			m_scanning = true;
			if (Scanning != null)
			{
				Scanning(m_evidence, m_inCompleteEvidence);
			}
		}
	}
}
