/*
 * Attaches click behaviours to game objects. GetBehaviour reuses a ClickableAreaBehaviour already
 * on the target, or adds the subclass that matches the requested kind. RegisterArea links that
 * behaviour to a ClickableArea by subscribing ApplyBehaviour to the area's m_ApplyBehaviour
 * delegate. Subclasses override ApplyBehaviour, and the base version returns false.
 */
using Belviro.SceneCapture;
using UnityEngine;

namespace CrimeLab
{
	public abstract class ClickableAreaBehaviour : MonoBehaviour
	{
	
		protected ClickableArea m_clickArea;
	
		public ClickableArea ClickArea
		{
			get{return m_clickArea;}
		}
		
		// This registers the click area and observes its event
		public void RegisterArea(ClickableArea clickArea)
		{
			m_clickArea = clickArea;
			// Uses += so that other handlers already on the area's delegate stay attached.
			m_clickArea.m_ApplyBehaviour += ApplyBehaviour;
		}
		#region Unity
		protected virtual void Start ()
		{
		}
		#endregion

		public virtual bool ApplyBehaviour(Vector3 clickPoint)
		{
			return false;
		}
	}
	
	public static class ClickableAreaBehaviours
	{
	
		//This allows for custom behaviours to be added
		public enum EClickableAreaBehaviours
		{
			CameraNavigationArea = 0,
			CameraInspectionArea = 1,
			CameraEvidenceInspectionArea = 2
		}
	
		public static ClickableAreaBehaviour GetBehaviour(EClickableAreaBehaviours behaviour, GameObject target)
		{
			// A behaviour of any subclass that is already present is returned even if it is not
			// the requested kind, so this method never adds a second one.
			if (target.GetComponent<ClickableAreaBehaviour>())
			{
				return target.GetComponent<ClickableAreaBehaviour>();
			}
			switch (behaviour)
			{
				case (EClickableAreaBehaviours.CameraInspectionArea):
				{
					return target.AddComponent<InspectionPointBehaviour>();
				}
				case (EClickableAreaBehaviours.CameraNavigationArea):
				{
					return target.AddComponent<NavigationPointBehaviour>();
				}
				case (EClickableAreaBehaviours.CameraEvidenceInspectionArea):
				{
					return target.AddComponent<EvidenceInspectionPointBehaviour>();
				}
				default:
				{
					return null;
				}
			}
		}
	}
}
