/*
 * A drag-turned dial. Each NGUI drag becomes the signed angle it sweeps round the dial's on-screen
 * centre, and clockwise turning adds to Value. Value is clamped to 0..Range and shown by rotating
 * the transform about the axis, starting from its rest pose.
 */
using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A dial the player turns by dragging round its centre. Turning clockwise raises Value, in degrees from 0 to Range.
	/// </summary>
	public class Dial : MonoBehaviour
	{
		[SerializeField]
		private float m_range = 360f;

		[SerializeField]
		private Vector3 m_axis = Vector3.forward;

		private float m_value;
		private Quaternion m_restRotation;

		public event Action ValueChanged;

		public float Value
		{
			get { return m_value; }
		}

		public float Range
		{
			get { return m_range; }
		}

		public float ValueNormalized
		{
			// A Range of zero or less gives 0 instead of dividing by it.
			get { return m_range > 0f ? m_value / m_range : 0f; }
		}

		private void Awake()
		{
			m_restRotation = transform.localRotation;
		}

		private void OnDrag(Vector2 delta)
		{
			Vector2 centre = UICamera.currentCamera.WorldToScreenPoint(transform.position);
			Vector2 now = UICamera.currentTouch.pos - centre;
			Vector2 before = now - delta;
			// Atan2 of the cross and dot products of the touch vectors before and after the move
			// gives the signed angle between them, positive anticlockwise: going from (1,0) to
			// (0,1) gives 90.
			float anticlockwise = Mathf.Atan2(before.x * now.y - before.y * now.x, before.x * now.x + before.y * now.y) * Mathf.Rad2Deg;
			float value = Mathf.Clamp(m_value - anticlockwise, 0f, m_range);
			// ValueChanged fires only on a real change, so dragging against a clamped end raises
			// nothing.
			if (value != m_value)
			{
				m_value = value;
				transform.localRotation = m_restRotation * Quaternion.AngleAxis(m_value, m_axis);
				if (ValueChanged != null)
				{
					ValueChanged();
				}
			}
		}
	}
}
