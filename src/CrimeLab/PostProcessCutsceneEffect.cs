/*
 * Cutscene border and flash overlay. It runs no pass itself and only switches the CUTSCENE_ON
 * keyword and its two floats on the shared material.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CrimeLab
{
    public sealed class PostProcessCutsceneEffect : PostProcessEffect
    {
        [SerializeField]
        PostProSetting Border = new PostProSetting("CutsceneBorder", 1f, 0f, 1f);

        [SerializeField]
        PostProSetting Flash = new PostProSetting("CutsceneFlash", 0f, 0f, 1f);

        public override void Execute(PostProcessStage stage, Material material)
        {
            // Thresholds keep tiny drifts from enabling the keyword. At the defaults, border 1 and
            // flash 0, the keyword stays off.
            if (Border.Value < 0.98f || Flash.Value > 0.01f)
            {
                material.EnableKeyword("CUTSCENE_ON");
                material.SetFloat("_CutsceneBorder", Border.Value);
                material.SetFloat("_CutsceneFlash", Flash.Value);
            }
            else
            {
                material.DisableKeyword("CUTSCENE_ON");
            }
        }

        public override IEnumerable<PostProSetting> GetSettings()
        {
            yield return Border;
            yield return Flash;
        }
    }
}
