/*
 * Blur stage driven by two settings, a switch and a strength. While the switch is above 0.01, it
 * writes their product to the material, turns on BLUR_ON and runs two blur passes. Otherwise it
 * zeroes the blur and turns the keyword off.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CrimeLab
{
    public class PostProcessBlurEffect : PostProcessEffect
    {
        [SerializeField]
        PostProSetting Switch = new PostProSetting("BlurSwitch", 0f, 0f, 1f);

        [SerializeField]
        PostProSetting Blur = new PostProSetting("Blurriness", 0f, 0f, 1f);

        public override void Execute(PostProcessStage stage, Material material)
        {
            if (Switch.Value > 0.01f)
            {
                material.SetFloat("_GlobalBlur", Blur.Value * Switch.Value);
                material.EnableKeyword("BLUR_ON");

                // The shift doubles i, so the passes run with indices 2 and 4 and then stop at 8.
                for (int i = 2; i <= 4; i <<= 1)
                {
                    stage.PerformPass(i, material, 1);
                }
            }
            else
            {
                material.SetFloat("_GlobalBlur", 0f);
                material.DisableKeyword("BLUR_ON");
            }
        }

        public override IEnumerable<PostProSetting> GetSettings()
        {
            yield return Switch;
            yield return Blur;
        }
    }
}
