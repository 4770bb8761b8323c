/*
 * Shows a modal widget while an in reaction runs and hides it afterwards, optionally disabling
 * navigation in the meantime. Its references resolve asynchronously through WhenResolved, and the
 * handlers share the m_stopBeingModal flag and the m_navManager handle. When no stop-modal
 * reference is set, completing the in reaction hides the widget, releases navigation and fires the
 * out reaction. Otherwise hiding waits for that other reaction. StopModal sets the stop flag,
 * after which later in-reaction starts no longer show the widget.
 */
using System;
using UnityEngine;

namespace CrimeLab
{
	using Belviro.Core;
	public class ModalReactionPipe : MonoBehaviour
	{
		#region  PRIVATE_MEMBERS
		
		[SerializeField] private RuntimeIdentity m_modalIser = null;
		private UIWidget m_modalWidget = null;
		[SerializeField] private RuntimeIdentity m_inReaction = null;
		[SerializeField] private RuntimeIdentity m_outReaction = null;
		[SerializeField] private RuntimeIdentity m_optionalStopModalNow = null;
		[SerializeField] private Reaction.Moment m_outStopModalMoment;
		private IDisposable m_navManager = null;
		private bool m_stopBeingModal = false;
		[SerializeField] private bool m_AllowPinch = true;

		#endregion

		#region METHODS

		void Start()
		{

			// The widget is hidden as soon as it resolves, so it starts out invisible.
			m_modalIser.WhenResolved(delegate(GameObject obj)
			{
				m_modalWidget = obj.GetComponent<UIWidget>();
				m_modalWidget.cachedGameObject.SetActive(false);
			});
			
			Reaction inReaction = null;
			Reaction outReaction = null;
			// Once r holds the stop-now reaction, later completions skip subscribing to it again.
			Reaction r = null;
			m_inReaction.WhenResolved(delegate(GameObject obj)
			{
				inReaction = obj.GetComponent<Reaction>();
			
				inReaction.Started += () =>
				{
					if (!m_stopBeingModal)
					{
						m_modalWidget.cachedGameObject.SetActive(true);
						// The null check means at most one navigation-disable request is held at a
						// time.
						if (!m_AllowPinch && m_navManager == null)
						{
							m_navManager = GameSpecificGlobals.GameGlobals.m_navigationManager.RequestDisable();
						}
					}
				};
				
				inReaction.Completed += () =>
				{
					if (m_optionalStopModalNow == null)
					{
						m_modalWidget.cachedGameObject.SetActive(false);
						if (m_navManager != null)
						{
							m_navManager.Dispose();
							m_navManager = null;
						}
						if (!m_stopBeingModal)
						{
							ReactionDriver.Fire(outReaction, this);
						}
					}
					else if (r == null)
					{
						
						//  Wait for another reaction (can set m_stopBeingModal to true
						m_optionalStopModalNow.WhenResolved(go => {
							r = go.GetComponent<Reaction>();
							StopModal(r, m_outStopModalMoment);
						});
					}
				};
			});
			
			m_outReaction.WhenResolved(delegate(GameObject obj)
			{
				outReaction = obj.GetComponent<Reaction>();
				// The out reaction also stops the modal at the configured moment. After it runs,
				// the in reaction no longer reopens the widget.
				StopModal(outReaction, m_outStopModalMoment);
			});
		}
		
		void OnDestroy()
		{
			if (m_navManager != null)
			{
				m_navManager.Dispose();
			}
		}
		
		private void StopModal(Reaction r, Reaction.Moment when)
		{
			Action stopModalNow = () =>
			{
                m_stopBeingModal = true;
				if (m_navManager != null)
				{
					m_navManager.Dispose();
					m_navManager = null;
				}
				if (m_modalWidget.cachedGameObject.activeSelf)
				{
					m_modalWidget.cachedGameObject.SetActive(false);
				}
			};
			// Moment values other than START and COMPLETION attach nothing.
			switch (when)
			{
			case Reaction.Moment.START:
				r.Started += stopModalNow;
				break;
			case Reaction.Moment.COMPLETION:
				r.Completed += stopModalNow;
				break;
			}
		}

		#endregion
	}
}
