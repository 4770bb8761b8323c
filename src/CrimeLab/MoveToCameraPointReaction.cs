/*
 * Moves the navigation manager to a camera point that is resolved at startup from a runtime
 * identity, optionally unlocking that point first. The reaction's coroutine then waits until the
 * point raises its arrival event, so Completed listeners on this reaction fire only after the
 * camera arrives.
 */
using Belviro;
using Belviro.Core;
using System.Collections;
using UnityEngine;


namespace CrimeLab
{
    public class MoveToCameraPointReaction : Reaction
    {
        public RuntimeIdentity m_newCameraPoint;
        public CameraPointBehaviour _newCameraPoint;
        public bool m_pinchOut = false;
        public bool m_autoUnlock = true;

		protected void Start()
		{
			base.Start();
			if (m_newCameraPoint != null)
			{
				m_newCameraPoint.WhenResolved((GameObject go) =>
				{
					_newCameraPoint = go.GetComponentInChildren<CameraPointBehaviour>();
				});
			}
		}

        protected override IEnumerator _React()
        {
            if (m_autoUnlock)
            {
                _newCameraPoint.Locked = false;
            }
			GameSpecificGlobals.GameGlobals.m_navigationManager.AutoMoveTo(_newCameraPoint, false, m_pinchOut, null);

			bool finished = false;
			System.Action arrived = ()=>{
				finished = true;
			} ;
			_newCameraPoint.m_OnArrive += arrived;
			while( !finished )
			{
				yield return null;
			}
			// The handler is removed once arrival is seen, so repeated reactions don't pile up
			// handlers on the shared camera point.
			_newCameraPoint.m_OnArrive -= arrived;

            yield break;
        }
    }
}
