using System;
using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A door the player taps to open: it tells that it starts opening, swings open over a time, then tells that it is open.
	/// </summary>
	public class Door : MonoBehaviour
	{
		[SerializeField]
		private float m_openAngle = 90f;

		[SerializeField]
		private Vector3 m_axis = Vector3.up;

		[SerializeField]
		private float m_openTime = 1f;

		private bool m_opening;

		public event Action OpenStarted;
		public event Action OpenCompleted;

		private void OnClick()
		{
			// m_opening is never reset, so a door opens once and later taps do nothing.
			if (!m_opening)
			{
				m_opening = true;
				if (OpenStarted != null)
				{
					OpenStarted();
				}
				StartCoroutine(Open());
			}
		}

		private IEnumerator Open()
		{
			var closed = transform.localRotation;
			var open = closed * Quaternion.AngleAxis(m_openAngle, m_axis);
			for (float t = 0f; t < m_openTime; t += Time.deltaTime)
			{
				transform.localRotation = Quaternion.Slerp(closed, open, t / m_openTime);
				yield return null;
			}
			// Snaps to the exact end, since t/m_openTime stops short of 1; an open time of 0 opens
			// at once.
			transform.localRotation = open;

			if (OpenCompleted != null)
			{
				OpenCompleted();
			}
		}
	}
}
