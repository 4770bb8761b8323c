/*
 * Builds a clue matcher from the prefab for an investigation and question, and centres it under
 * the spawn point. For the matcher's lifetime it disables the configured game objects and holds a
 * scene fade request. Two handlers on the matcher's Destroyed event release both holds and clear
 * ClueMatcherActive. ClueMatcherCreated listeners run last, after setup and anchoring.
 */
using UnityEngine;
using Belviro;
using System;
using System.Collections.Generic;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMatcherFactory : MonoBehaviour
    {
        [SerializeField]
        private ClueMatcher m_prefab;

        [SerializeField]
        private Transform m_spawnPoint;

        [SerializeField]
        private GameObject[] m_disableThese;

        /// <summary>
        /// Shared across calls: each MakeClueMatcher call sets it, and the matcher's destruction
        /// clears it.
        /// </summary>
        private IDisposable m_sceneBlur;

        public event Action<ClueMatcher> ClueMatcherCreated;

        public bool ClueMatcherActive { get; set; }

        public void MakeClueMatcher(Investigation i, Question q)
        {
            var cm = Instantiate(m_prefab) as ClueMatcher;
            cm.transform.parent = m_spawnPoint;
            cm.transform.localScale = Vector3.one;
            cm.transform.localPosition = Vector3.zero;

            cm.Setup(i, q);
            cm.GetComponent<UIWidget>().SetAnchor(m_spawnPoint.transform);

            ClueMatcherActive = true;

            // Identical disposal objects share one set entry, so each is disposed once. Array
            // entries that are null or destroyed fail the check below and are skipped.
            var disposals = new HashSet<IDisposable>();
            foreach (var go in m_disableThese)
            {
                if (go)
                {
                    disposals.Add(SharedDisableRequest.Get(go).Disable(this));
                }
            }

            cm.Destroyed += () =>
            {
                if (disposals != null)
                {

                    foreach (var disposal in disposals)
                    {
                        if (disposal != null)
                        {
                            disposal.Dispose();
                        }
                    }
                       
                }
            };

            m_sceneBlur = SceneFadeDirector.Request();

            cm.Destroyed += () =>
            {
                if (m_sceneBlur != null)
                {
                    m_sceneBlur.Dispose();
                }

                m_sceneBlur = null;
                ClueMatcherActive = false;
            };

            // Raised only after both Destroyed handlers are attached, so listeners get a fully set
            // up matcher and can add their own cleanup.
            if (ClueMatcherCreated != null)
            {
                ClueMatcherCreated(cm);
            }
        }
    }
}
