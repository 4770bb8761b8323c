/*
 * Drives a material's vignette from three settings. Above a small switch threshold, Execute
 * enables the vignette keyword and writes radius and fringe. Below it, Execute disables the
 * keyword. GetSettings exposes Switch, Fringe and Radius in that order.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CrimeLab
{
    public class PostProcessVignetteEffect : PostProcessEffect
    {
        [SerializeField]
        PostProSetting Switch = new PostProSetting("VignetteSwitch", 0f, 0f, 1f);

        [SerializeField]
        PostProSetting Fringe = new PostProSetting("VignetteFringe", 0f, 0f, 2f);

        [SerializeField]
        PostProSetting Radius = new PostProSetting("VignetteRadius", 0f, 0f, 2f);

        public override void Execute(PostProcessStage stage, Material material)
        {
            // Switch values at or below 0.01 count as off, so a near-zero value leaves the keyword
            // disabled.
            if (Switch.Value > 0.01f)
            {
                material.EnableKeyword("VIGNETTE_ON");

                // Both values fade in with Switch. For example, Radius 2 at Switch 0.5 sends a
                // radius of 1.
                material.SetFloat("_VignetteRadius", Radius.Value * Switch.Value);
                material.SetFloat("_VignetteFringe", Fringe.Value * Switch.Value);
            }
            else
            {
                material.DisableKeyword("VIGNETTE_ON");
            }
        }

        public override IEnumerable<PostProSetting> GetSettings()
        {
            yield return Switch;
            yield return Fringe;
            yield return Radius;
        }
    }
}
