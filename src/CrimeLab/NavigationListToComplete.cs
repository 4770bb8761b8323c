/*
 * Limits navigation to a listed set of camera points. In Start, IsRequestedPointInList is
 * subscribed to the navigation manager's CanITransitionHere, and each entry's camera point is
 * gathered into the allowed list. Each entry's Setup is also run, which registers a WhenResolved
 * callback for each of its runtime identities.
 */
using System.Collections.Generic;
using CrimeLab.Investigation;
using Belviro.Core;
using UnityEngine;

namespace CrimeLab
{
	public class NavigationListToComplete : MonoBehaviour
	{
		#region Member Variables

		[SerializeField]
		private NavigationManager m_navManager;
		[SerializeField]
		private List<NavigationInteractivity> m_orderedList;
		
		private List<CameraPointBehaviour> m_allowedCameraPoints;
		private bool m_completed;
		#endregion

		#region Init

		// Use this for initialization
		void Start()
		{
			m_navManager.CanITransitionHere += IsRequestedPointInList;

			m_allowedCameraPoints = new List<CameraPointBehaviour>();
			foreach(var item in m_orderedList)
			{
				var i = item;
				m_allowedCameraPoints.Add(i.m_cameraPoint);

				i.Setup();
			}

		}

		#endregion

		#region Help Functions

		/// <summary>
		/// Plain membership test. A point is allowed if any entry names it, whatever the list
		/// order; duplicate entries change nothing.
		/// </summary>
		private bool IsRequestedPointInList(CameraPointBehaviour requested)
		{
			return m_allowedCameraPoints.Contains(requested);
		}

		/// <summary>
		/// One list entry: a camera point that navigation may reach, and a list of runtime
		/// identities handled in Setup.
		/// </summary>
		[System.Serializable]
		public class NavigationInteractivity
		{
			[SerializeField]
			public CameraPointBehaviour m_cameraPoint;

			[SerializeField]private List<RuntimeIdentity> m_onlyAllowTheseInteractions;
			
			public void Setup()
			{
				foreach(var item in m_onlyAllowTheseInteractions)
				{
					var comp = item;
					
					// The callback receives a GameObject and enumerates the IInteraction
					// interfaces found on it and its children.
					comp.WhenResolved(
						go =>
						{
							foreach(var interaction in go.GetInterfacesInChildren<IInteraction>())
							{
								var i = interaction as IInteraction;
							}
						}
					);
				}
			}
		}
		#endregion
	}
}
