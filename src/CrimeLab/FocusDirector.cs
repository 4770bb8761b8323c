/*
 * Retargets the preset blends whenever navigation moves to a new camera point. It takes the preset
 * groups on that point, or the group on this object if the point has none.
 */
using UnityEngine;

namespace CrimeLab
{
    public class FocusDirector : PostProcessDirector
    {
        public PostProcessPresetDirector PresetDirector = null;

        void Start()
        {
            GameSpecificGlobals.GameGlobals.m_navigationManager.OnTransition += OnCameraPointChange;
        }

        void OnCameraPointChange(bool outward, CameraPointBehaviour cameraPoint)
        {
            bool presets = false;

            // Groups are applied in order. Each later call restarts the blends from their current
            // values, so the last group wins for any name that several groups define.
            foreach (var preset in cameraPoint.GetComponents<PostProcessPresetGroup>())
            {
                presets = true;

                PresetDirector.SetTargetPresets(preset);
            }

            if (!presets)
            {
                PresetDirector.SetTargetPresets(GetComponent<PostProcessPresetGroup>());
            }
        }

        /// <summary>
        /// Empty on purpose: this director acts only through PresetDirector.
        /// </summary>
        public override void OnProcess(PostProcessManager manager)
        {
        }
    }
}
