using UnityEngine;
using System;
using Belviro;

namespace CrimeLab
{
	/// <summary>
	/// Interesting points attach to nav points to provide deeper interactions once a certain view point has been
	/// reached. This enables the player to have a closer look at small details which otherwise may go unnoticed.
	/// </summary>
	public class InterestingPoint : MonoBehaviour
	{
		[SerializeField] protected CameraPointBehaviour[] m_viewPoints;
		protected InputInteraction m_interaction;

		/// <summary>
		/// The camera view point this is set for.
		/// </summary>
		public CameraPointBehaviour FirstViewPoint
		{
			get
			{
				if (m_viewPoints != null && m_viewPoints.Length > 0)
				{
					return m_viewPoints[0];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Checks if the camera point passed in, is one this interesting point belongs to.
		/// </summary>
		/// <param name="beh">Camera to check.</param>
		public bool ContainsViewPoint(CameraPointBehaviour beh)
		{
			if (m_viewPoints == null)
			{
                return false;
			}

			return Array.Find(m_viewPoints, x => x == beh) != null;
		}

		// Use this for initialization
		void Start()
		{
			m_interaction = GetComponent<InputInteraction>();

			if (m_interaction == null)
			{
				Logging.LogWarning("No interaction on Interesting point " + gameObject.name);
			}
			else
			{
				m_interaction.CanInteract = false;
			}

			if (m_viewPoints != null)
			{
				foreach (CameraPointBehaviour viewPoint in m_viewPoints)
				{
					if (viewPoint == null)
					{
						continue;
					}

					viewPoint.m_OnArrive += EnableInteraction;
					viewPoint.m_OnLeave += DisableInteraction;
				}

				if (m_viewPoints.Length == 0)
				{
					EnableInteraction();
				}
			}
		}

		private void OnDestroy()
		{
			if (m_viewPoints != null)
			{
				foreach (CameraPointBehaviour viewPoint in m_viewPoints)
				{
					if (viewPoint == null)
					{
						continue;
					}

					viewPoint.m_OnArrive -= EnableInteraction;
					viewPoint.m_OnLeave -= DisableInteraction;
				}
			}
		}

		void EnableInteraction()
		{
			if (m_interaction != null)
				m_interaction.CanInteract = true;
		}

		void DisableInteraction()
		{
			if (m_interaction != null)
				m_interaction.CanInteract = false;
		}
	}
}
