/*
 * Checks a world point from a camera every frame and raises VisibilityChanged or OcclusionChanged
 * only when the in-view or occluded state flips; IsVisible combines the two. Setup must come
 * first, because Update does nothing until both the camera and the point are set.
 */
using System;
using UnityEngine;

namespace CrimeLab.Investigation.EvidencePanel
{
	/// <summary>
	/// Tells when a world point comes into or leaves the camera's view, or becomes or stops being occluded.
	/// </summary>
	public class EvidencePanelVisibility : MonoBehaviour
	{
		public event Action VisibilityChanged;

		public event Action OcclusionChanged;

		private Camera m_camera;
		private Transform m_worldPoint;
		private int m_occluders;
		private bool m_inView;
		private bool m_occluded;

		public bool IsVisible
		{
			get { return m_inView && !m_occluded; }
		}

		public void Setup(Camera camera, Transform worldPoint, LayerMask dontDrawWhenOccludedBy, LayerMask ignoreLayerInVisibilityTest)
		{
			m_camera = camera;
			m_worldPoint = worldPoint;
			// The occluders are the given layers minus the ignored ones; for example, layers 8 and
			// 9 with 9 ignored leaves only layer 8.
			m_occluders = dontDrawWhenOccludedBy & ~ignoreLayerInVisibilityTest;
			Update();
		}

		private void Update()
		{
			if (m_camera == null || m_worldPoint == null)
			{
				return;
			}

			var point = m_worldPoint.position;
			var viewport = m_camera.WorldToViewportPoint(point);
			// The z > 0 test excludes points behind the camera, whose viewport x and y can still
			// fall within 0..1.
			bool inView = viewport.z > 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;

			var from = m_camera.transform.position;
			var toPoint = point - from;
			RaycastHit hit;
			bool occluded = Physics.Raycast(new Ray(from, toPoint), out hit, toPoint.magnitude, m_occluders);

			if (inView != m_inView)
			{
				m_inView = inView;
				if (VisibilityChanged != null)
				{
					VisibilityChanged();
				}
			}

			if (occluded != m_occluded)
			{
				m_occluded = occluded;
				if (OcclusionChanged != null)
				{
					OcclusionChanged();
				}
			}
		}
	}
}
