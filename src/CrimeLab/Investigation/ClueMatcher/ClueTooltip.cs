/*
 * Shows a clue's localized summary text pinned above a clue view and destroys itself once input is
 * released or dragged far enough. Setup must run before Update or Start, since both read the
 * transforms and offset it assigns.
 */
using Belviro.Localisation;
using System.Collections;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueTooltip : MonoBehaviour 
	{
		[SerializeField] UILabel m_label;
		[SerializeField] float m_gracePeriod;
		[SerializeField] float m_dragThreshold;
		[SerializeField] float m_up;

		Transform m_viewTransform; 
		Transform m_cachedTransform;
		Vector3 m_upAmount;

		public void Setup(Clue c, ClueView v)
		{
			var sk = c.SummaryKey;

			m_viewTransform = v.transform;
			m_cachedTransform = transform;
			// m_up is a distance along the view's local up axis, which TransformPoint turns into a
			// world position each frame.
			m_upAmount = Vector3.up * m_up;

			NGUILocaliser.Get(m_label).SetNamedTextKey(sk);
		}

		void Update()
		{
			m_cachedTransform.position = (m_viewTransform.TransformPoint(m_upAmount));
		}

		public IEnumerator Start()
		{
			m_cachedTransform.position = (m_viewTransform.TransformPoint(m_upAmount));

			yield return new WaitForSeconds(m_gracePeriod);

			// Drag magnitudes are summed from the shared generic event handler, so drags anywhere
			// on screen count.
			var accumulatedDelta = 0.0f;
			UIEventListener.VectorDelegate dragForwarder = (go, delta)=>
				{
					accumulatedDelta += delta.magnitude;
				};

			var events = UIEventListener.Get(UICamera.genericEventHandler);
			events.onDrag += dragForwarder;
            Belviro.Core.ComponentEvents.Get(gameObject).Destroyed += () =>
            {
                events.onDrag -= dragForwarder;
            };

			// The loop keeps the tooltip while any touch or mouse button 0 to 2 stays held and the
			// summed drag stays at or below m_dragThreshold.
			while (true)
			{
				var anythingDown = false;
				anythingDown |= Input.touchCount > 0;
				for (var i = 0; i < 3; ++i)
				{
					anythingDown |= Input.GetMouseButton(i);
				}

				if (!anythingDown)
				{
					break;
				}

				if (accumulatedDelta > m_dragThreshold)
				{
					break;
				}
				yield return null;
			}
			Destroy(gameObject);
		}
	}
}
