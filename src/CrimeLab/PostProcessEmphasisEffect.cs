/*
 * Exposes two settings and renders nothing. Their underscore names can match material properties,
 * which the preset director then blends per material.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CrimeLab
{
    public class PostProcessEmphasisEffect : PostProcessEffect
    {
        [SerializeField]
        public PostProSetting Saturation = new PostProSetting("_Saturation", 1f, 1f, 1f);

        [SerializeField]
        public PostProSetting Blurring = new PostProSetting("_DepthOffset", 0f, 0f, 1f);

        public override void Execute(PostProcessStage stage, Material material)
        {
        }

        public override IEnumerable<PostProSetting> GetSettings()
        {
            yield return Saturation;
            yield return Blurring;
        }
    }
}
