/*
 * Tracks whether the attached region has been entered or exited, and registers itself with a
 * director that can visit every registered region.
 */
using System;

using UnityEngine;

namespace CrimeLab
{
    public class RegionalPostProcInfo : MonoBehaviour
    {
        [SerializeField]
        float m_scale = 0;

        public float Scale { get { return m_scale; } }

        [SerializeField]
        EffectRegionsDirector m_director = null;

        bool m_isIn = false;

        public bool ContainsCamera { get { return m_isIn; } }

        public void Start()
        {
            EffectRegion region = GetComponent<EffectRegion>();
            // Requires an EffectRegion on the same object; the flag follows its last Entered or
            // Exited event.
            region.Entered += () => m_isIn = true;
            region.Exited += () => m_isIn = false;
            // Each CallForRegions invocation hands this component to the supplied action.
            m_director.CallForRegions += (Action<RegionalPostProcInfo> action) =>
            {
                action(this);
            };
        }
    }
}
