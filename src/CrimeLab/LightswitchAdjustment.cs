/*
 * Shifts the Brightness setting every frame using two public fields. StartAdjustment plays the
 * attached animation, and IsAdjusting reports whether it is still playing.
 */
using UnityEngine;

namespace CrimeLab
{
    public class LightswitchAdjustment : PostProcessDirector
    {
        public float m_brightnessAddition = 0f;
        public float m_brightnessMultiplier = 1f;

        public void StartAdjustment() { animation.Play(); }
        public bool IsAdjusting { get { return animation.isPlaying; } }

        public override void OnProcess(PostProcessManager manager)
        {
            // Brightness becomes its current value × multiplier + addition; the defaults 1 and 0
            // leave it unchanged.
            manager.Modify("Brightness", m_brightnessMultiplier, m_brightnessAddition);
        }
    }
}
