/*
 * Keeps an evidence inspector's close button disabled while the object manager is showing an
 * object. For each inspector UI that is created, every ObjectShown places a disable request on the
 * close button. That request is released when the reaction completes or the UI is destroyed.
 */
using System;
using UnityEngine;

namespace CrimeLab
{
    public class EvidenceInspectorCloseButtonMonologHack : MonoBehaviour {

        void Start()
        {
            _3DObjectManager objMan = FindObjectOfType<_3DObjectManager>();
            EvidenceInspectorStateListener esl = GetComponent<EvidenceInspectorStateListener>();
            esl.InspectorCreated += ui =>
            {
                DisableCloseButtonWhenObjectsShown(ui, objMan);
            };
        }

        private void DisableCloseButtonWhenObjectsShown(Investigation.EvidenceInspectorUI ui, _3DObjectManager objMan)
        {
            Belviro.Core.ComponentEvents uiEvents = Belviro.Core.ComponentEvents.Get(ui.gameObject);

            Action<Show3DObjectReaction> disableCloseButton = reaction =>
            {
                SharedDisableRequest req = SharedDisableRequest.Get(ui.CloseButton.gameObject);
                IDisposable disableRequest = req.Disable(this);

                // Assigned null first so the lambda can refer to itself and unsubscribe from both
                // events; whichever event fires first releases the request and keeps the other
                // from releasing it again.
                Action bringBackCloseButton = null;
                bringBackCloseButton = () =>
                {
                    disableRequest.Dispose();
                    disableRequest = null;

                    reaction.Completed -= bringBackCloseButton;
                    uiEvents.Destroyed -= bringBackCloseButton;
                };

                reaction.Completed += bringBackCloseButton;
                uiEvents.Destroyed += bringBackCloseButton;
            };

            objMan.ObjectShown += disableCloseButton;
            // Without this, objMan would keep calling into a destroyed UI on later shows.
            Belviro.Core.ComponentEvents.Get(ui.gameObject).Destroyed += () =>
            {
                objMan.ObjectShown -= disableCloseButton;
            };
        }

    }
}
