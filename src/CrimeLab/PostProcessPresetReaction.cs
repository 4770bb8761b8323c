/*
 * Reaction that starts the preset director blending toward this object's preset group, then waits
 * out the group's duration.
 */
using System.Collections;

using UnityEngine;

namespace CrimeLab
{
    [RequireComponent(typeof(PostProcessPresetGroup))]
    public class PostProcessPresetReaction : Reaction
    {
        protected override IEnumerator _React()
        {
            PostProcessPresetGroup presets = GetComponent<PostProcessPresetGroup>();

            if (presets == null)
            {
                yield break;
            }

            // The director is found by scene search each time the reaction runs.
            PostProcessPresetDirector director = FindObjectOfType<PostProcessPresetDirector>();

            if (director == null)
            {
                yield break;
            }

            director.SetTargetPresets(presets);

            // Waits only as long as the preset's Duration, which Reset treats as at least 0.15 s.
            yield return TimeoutReaction.Wait(presets.Duration);
        }
    }
}
