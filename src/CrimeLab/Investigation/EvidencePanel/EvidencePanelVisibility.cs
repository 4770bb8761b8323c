// SKELETON(investigation): each frame works out whether a world point is in the camera's view and not occluded (a raycast that ignores the given layer) and raises VisibilityChanged / OcclusionChanged when that changes.
using System;
using UnityEngine;

namespace CrimeLab.Investigation.EvidencePanel
{
	public class EvidencePanelVisibility : MonoBehaviour
	{
		public event Action VisibilityChanged;

		public event Action OcclusionChanged;

		public bool IsVisible
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public void Setup(Camera camera, Transform worldPoint, LayerMask dontDrawWhenOccludedBy, LayerMask ignoreLayerInVisibilityTest)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
