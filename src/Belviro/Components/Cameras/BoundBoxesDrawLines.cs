using System.Collections.Generic;
using UnityEngine;

namespace Belviro.Components.Cameras
{
	/// <summary>
	/// Sits on a camera and gathers the debug outlines (line segments, each set with its colour) to draw over its view this frame.
	/// </summary>
	public class BoundBoxesDrawLines : MonoBehaviour
	{
		private readonly List<KeyValuePair<Vector3[,], Color>> m_outlines = new List<KeyValuePair<Vector3[,], Color>>();
		private int m_frame = -1;

		/// <summary>
		/// The outlines given this frame.
		/// </summary>
		public List<KeyValuePair<Vector3[,], Color>> Outlines
		{
			get
			{
				if (m_frame != Time.frameCount)
				{
					m_outlines.Clear();
					m_frame = Time.frameCount;
				}
				return m_outlines;
			}
		}

		/// <summary>
		/// Adds segments (lines[i, 0] to lines[i, 1]) to draw this frame.
		/// </summary>
		public void setOutlines(Vector3[,] lines, Color color)
		{
			Outlines.Add(new KeyValuePair<Vector3[,], Color>(lines, color));
		}
	}
}
