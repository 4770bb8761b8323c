/*
 * Spawns a clickable icon under this object for every question the Investigation raises: those
 * raised later arrive through QuestionToast, and those already raised are created each time a
 * scene finishes loading. Each icon follows its question's world point through the UI camera, gets
 * its visibility set up against the main camera and the two layer masks, and asks the factory for
 * a clue matcher when clicked. While this object is disabled, the icon is held disabled through a
 * shared disable request. The hooks on this object's events are removed when the icon is
 * destroyed.
 */
using UnityEngine;
using System;
using System.Linq;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMatcherQuestionIconListener : MonoBehaviour
    {
        [SerializeField]
        private ClueMatcherFactory m_factory;

        [SerializeField]
        private RaisedQuestionIcon m_iconPrefab;

        [SerializeField]
        private UICamera m_UICam;

        [SerializeField]
        LayerMask m_dontDrawWhenOccludedBy;

        [SerializeField]
        LayerMask m_ignoreLayerInVisibilityTest;

        void Start()
        {
            // Start throws when the scene has no Investigation, so every later step can assume one
            // exists.
            var investigation = FindObjectOfType<Investigation>();
            if (investigation == null)
            {
                throw new System.ApplicationException("You need a GameObject in the scene with an Investigation component");
            }

            investigation.QuestionToast += (q) =>
            {
                OnQuestionRaised(investigation, q);
            };

            Action initCreate = () =>
            {
                var raisedQuestions = investigation.Questions.Where(x => x.IsRaised);
                foreach (var q in raisedQuestions)
                {
                    OnQuestionRaised(investigation, q);
                }
            };

            // Already raised questions are created on SceneLoaded, not at once. The handler is
            // removed when this object is destroyed, so later scene loads no longer reach a
            // destroyed listener.
            Belviro.SceneCapture.SceneCapture.SceneLoaded += initCreate;
            Belviro.Core.ComponentEvents.Get(gameObject).Destroyed += () => Belviro.SceneCapture.SceneCapture.SceneLoaded -= initCreate;
        }

        void OnQuestionRaised(Investigation i, Question q)
        {
            // The icon is parented here and reset to zero position and unit scale, so it starts
            // aligned under this object before the tracker moves it.
            var icon = Instantiate(m_iconPrefab) as RaisedQuestionIcon;
            icon.transform.parent = transform;
            icon.transform.localPosition = Vector3.zero;
            icon.transform.localScale = Vector3.one;
            icon.Setup(q);

            var worldSpacePoint = icon.gameObject.AddComponent<TrackWorldSpacePoint>();
            worldSpacePoint.Setup(q.WorldSpacePoint, m_UICam.camera);

            var nearnessMan = icon.GetComponent<EvidencePanel.EvidencePanelVisibility>();
            nearnessMan.Setup(Camera.main, q.WorldSpacePoint, m_dontDrawWhenOccludedBy, m_ignoreLayerInVisibilityTest);

            icon.Clicked += () =>
            {
                InvokeClueMatcher(i, q);
            };

            // Both lambdas capture this variable, so the request taken on disable is the one
            // disposed on enable. It is cleared after disposal, so an enable with nothing pending
            // does nothing.
            IDisposable disableRequest = null;
            Action disableIcon = () =>
            {
                disableRequest = SharedDisableRequest.Get(icon.gameObject).Disable(this);
            };

            Action enableIcon = () =>
            {
                if (disableRequest != null)
                {
                    disableRequest.Dispose();
                    disableRequest = null;
                }
            };

            //disable the icon when this manager goes away, or goes inactive
            var events = Belviro.Core.ComponentEvents.Get(gameObject);
            var iconEvents = Belviro.Core.ComponentEvents.Get(icon.gameObject);

            events.Disabled += disableIcon;
            
            // Without these removals, this object's Enabled and Disabled events would keep calling
            // into an icon that no longer exists.
            iconEvents.Destroyed += () =>
            {
                events.Disabled -= disableIcon;
            };

            events.Enabled += enableIcon;

            iconEvents.Destroyed += () =>
            {
                events.Enabled -= enableIcon;
            };

            // An icon created while this object is already inactive never sees the Disabled event,
            // so it is disabled here straight away.
            if (!gameObject.activeInHierarchy)
            {
                disableIcon();
            }
        }

        void InvokeClueMatcher(Investigation i, Question q)
        {                           
            m_factory.MakeClueMatcher(i, q);
        }


    }

}
