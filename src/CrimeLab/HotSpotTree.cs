/*
 * Highlights hotspot objects by pulsing a shared colour across their renderers. Each HotSpot entry
 * is lit either at Start or when its interaction fires. It is unlit when its camera point's
 * m_OnTravel fires, and each handler removes itself so it runs once. LateUpdate writes the lit
 * renderers' _Color every frame from m_color. An iTween value tween drives m_color through
 * tweenOnUpdateCallBack. A pulse to m_hotSpotColor and back starts only when the lit list goes
 * from empty to non-empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CrimeLab.Investigation;
using Belviro;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// One entry: the object to light, whether to light it at Start, the interaction that lights it
	/// otherwise, and the camera point whose travel unlights it.
	/// </summary>
	[Serializable]
	public class HotSpot
	{
		public GameObject m_hotSpotToEnable;
		public bool m_enableNow;
		public Interaction m_enableInteraction;
		public CameraPoint m_disableHotspotOnArriveHere;
	}

	public class HotSpotTree : MonoBehaviour
	{
		#region Member Variables

		[SerializeField]
		private Material m_hotspotMat;
		[SerializeField]
		private List<HotSpot> m_hotSpotsTree;
		private List<Renderer> m_currentActiveHotspotMats;

		/// <summary>
		/// Current tweened colour, applied to every lit renderer in LateUpdate.
		/// </summary>
		private Color m_color = Color.white;
		[SerializeField]
		private Color m_hotSpotColor = Color.red;
		[SerializeField]
		private float m_hotSpotAnimDuration = 1.0f;
		[SerializeField]
		private iTween.EaseType m_hotSpotEaseType = iTween.EaseType.easeInOutSine;
		private Color m_default = Color.white;
		#endregion

		#region Init

		// Use this for initialization
		void Start() 
		{
			m_currentActiveHotspotMats = new List<Renderer>();
			foreach (HotSpot hs in m_hotSpotsTree)
			{
				var h = hs; // Reference vs Copy in closure.

				Action enableInter = null;
				Action disableInter = null;


				if (hs.m_enableNow)
					ActivateHotSpots(hs.m_hotSpotToEnable);
				else
				{
					// enableInter is declared as null first so that this lambda can refer to
					// itself when it unsubscribes.
					enableInter = () => 
					{
						h.m_enableInteraction.Interacted -= enableInter;
						ActivateHotSpots(h.m_hotSpotToEnable);
					}
										
					;
					h.m_enableInteraction.Interacted += enableInter;
				}

				disableInter = () => 
				{
					h.m_disableHotspotOnArriveHere.m_OnTravel -= disableInter;
					DeactivateHotSpots(h.m_hotSpotToEnable);
				}					
				;

				h.m_disableHotspotOnArriveHere.m_OnTravel += disableInter;
			}
		}

		#endregion

		#region Animation

		private void AnimateTo()
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", m_default, 
				"to", m_hotSpotColor, 
				"time", m_hotSpotAnimDuration * 0.5f, 
				"easetype", m_hotSpotEaseType, 
				"onupdatetarget", gameObject, 
				"onupdate", "tweenOnUpdateCallBack"));
		}
		
		private void AnimateFrom()
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", m_hotSpotColor, 
				"to", m_default, 
				"time", m_hotSpotAnimDuration * 0.5f, 
				"easetype", m_hotSpotEaseType, 
				"onupdatetarget", gameObject, 
				"onupdate", "tweenOnUpdateCallBack"));
		}

		private IEnumerator AnimateColor()
		{
			AnimateTo();

			// Waits for the length of AnimateTo so the return tween starts as the first ends. For
			// example, a duration of 1.0 gives 0.5 s up and 0.5 s down.
			yield return new WaitForSeconds(m_hotSpotAnimDuration * 0.5f);

			AnimateFrom();
		}
		#endregion

		#region Hotspot Management

		private void DeactivateHotSpots(GameObject hotspot)
		{
			foreach(var item in hotspot.GetComponentsInChildren<Renderer>())
			{
				// The colour is reset right away, because LateUpdate no longer touches renderers
				// that have been removed from the list.
				item.material.SetColor("_Color", m_default);
				m_currentActiveHotspotMats.Remove(item);
			}
		}

		private void ActivateHotSpots(GameObject hotspot)
		{
			var animate = false;

			// Only lighting into an empty list starts a pulse. If B is lit while A is still lit,
			// there is no new animation, and B takes the shared colour.
			if(m_currentActiveHotspotMats.Count == 0)
			{
				animate = true;
			}

			foreach(var item in hotspot.GetComponentsInChildren<Renderer>())
			{
				m_currentActiveHotspotMats.Add(item);
			}

			if(animate)
				StartCoroutine(AnimateColor());
		}
		#endregion

		private void LateUpdate()
		{
			for(int i = 0; i < m_currentActiveHotspotMats.Count; ++i)
			{
				// Skips renderers destroyed since they were added, because a destroyed Unity
				// object tests as false.
				if(m_currentActiveHotspotMats[i])
					m_currentActiveHotspotMats[i].material.SetColor("_Color", m_color);
			}
		}


	
		/// <summary>
		/// Its name must match the "onupdate" string in AnimateTo and AnimateFrom, since iTween
		/// calls it by that name on each step.
		/// </summary>
		void tweenOnUpdateCallBack(Color newValue)
		{
			Belviro.Logging.Log("UPDATING");
			m_color = newValue;
		}

	}
}
