/*
 * Publishes global depth-of-field factors from a focus distance and range so that any shader can
 * read them.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CrimeLab
{
    public class PostProcessLensEffect : PostProcessEffect
    {
        [SerializeField]
        public PostProSetting FocusRange = new PostProSetting("FocusRange", 50.0f, 0.1f, 128.0f);

        [SerializeField]
        public PostProSetting FocusDistance = new PostProSetting("FocusDistance", 1.0f, 0.1f, 64.0f);

        public override void Execute(PostProcessStage stage, Material material)
        {
            // Distance is kept at 0 or more, and range is kept at least equal to the distance.
            float focusDistance = Mathf.Max(0.0f, FocusDistance.Value);
            float focusRange = Mathf.Max(focusDistance, FocusRange.Value);

            // The 0.01 floor keeps the division finite. With distance 1 and range 50, scale is
            // 0.02 and offset is 0.02.
            float scale = 1.0f / Mathf.Max(0.01f, focusRange);

            Shader.SetGlobalFloat("_DofScale", scale);
            Shader.SetGlobalFloat("_DofOffset", scale * focusDistance);
        }

        public override IEnumerable<PostProSetting> GetSettings()
        {
            yield return FocusDistance;
            yield return FocusRange;
        }
    }
}
