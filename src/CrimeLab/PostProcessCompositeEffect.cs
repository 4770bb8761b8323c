/*
 * Copies the brightness, saturation and contrast settings into the material and runs pass 0 once.
 * With all three at their default of 1, the values passed through are neutral multipliers.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CrimeLab
{
    public class PostProcessCompositeEffect : PostProcessEffect
    {
        [SerializeField]
        PostProSetting Brightness = new PostProSetting("Brightness", 1f, 0f, 2f);

        [SerializeField]
        PostProSetting Saturation = new PostProSetting("Saturation", 1f, 0f, 2f);

        [SerializeField]
        PostProSetting Contrast = new PostProSetting("Contrast", 1f, 0f, 2f);

        public override void Execute(PostProcessStage stage, Material material)
        {
            material.SetFloat("_Brightness", Brightness.Value);
            material.SetFloat("_Saturation", Saturation.Value);
            material.SetFloat("_Contrast", Contrast.Value);

            // Runs after the three floats are set, so the pass sees this frame's values.
            stage.PerformPass(0, material, 2);
        }

        public override IEnumerable<PostProSetting> GetSettings()
        {
            yield return Brightness;
            yield return Saturation;
            yield return Contrast;
        }
    }
}
