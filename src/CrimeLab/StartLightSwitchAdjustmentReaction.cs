/*
 * Reaction that plays the light-switch brightness animation and finishes when it stops.
 */
using System.Collections;

using UnityEngine;

namespace CrimeLab
{
    public class StartLightSwitchAdjustmentReaction : Reaction
    {
        [SerializeField]
        LightswitchAdjustment m_adjustment = null;

        protected override IEnumerator _React()
        {
            m_adjustment.StartAdjustment();

            // Checks once per frame until the animation is no longer playing.
            while (m_adjustment.IsAdjusting)
            {
                yield return null;
            }
        }
    }
}
