/*
 * Blocks 3D object requests while clue discovery toasts are up: a flag is set when a toast is
 * requested and cleared when the toast queue empties, and the handler registered with
 * _3DObjectManager checks it.
 */
using UnityEngine;
using System.Collections;
using CrimeLab.Investigation.ClueMatcher;
using System;
using Belviro;

namespace CrimeLab
{
	public class InvestigationToastManager : MonoBehaviour
	{
        bool m_toastActive = false;

		void Start ()
		{
            ClueDiscoveryToastListener.ToastRequested += ToastRequested;
            ClueDiscoveryToastListener.QueueEmptied += ToastsFinished;

            _3DObjectManager._3DObjectRequested += _3DMonologueRequested;
        }
		
        /// <summary>
        /// The events are static, so removing these handlers stops them calling into a destroyed
        /// component.
        /// </summary>
        void OnDestroy()
        {
            _3DObjectManager._3DObjectRequested -= _3DMonologueRequested;

            ClueDiscoveryToastListener.QueueEmptied -= ToastsFinished;
            ClueDiscoveryToastListener.ToastRequested -= ToastRequested;
        }

        void ToastsFinished()
        {
            m_toastActive = false;
        }

        void ToastRequested()
        {
            m_toastActive = true;
        }

        IEnumerator _3DMonologueRequested(Show3DObjectReaction r, Func<IEnumerator> funcToCall)
        {
            // While a toast is showing, funcToCall is never invoked, so the request is dropped
            // rather than deferred.
            if (m_toastActive)
            {
                Logging.Log("Breaking Out!!");
                yield break;
            }

            yield return StartCoroutine(funcToCall());
            yield return null;
        }
	
	}
}
