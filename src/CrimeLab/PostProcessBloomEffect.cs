/*
 * Drives a material's bloom from two settings. Execute turns the bloom keyword on, sets a scale
 * and offset and runs a pass, or turns the keyword off when the switch setting is near zero.
 * GetSettings exposes both settings in order.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CrimeLab
{
    public class PostProcessBloomEffect : PostProcessEffect
    {
        [SerializeField]
        PostProSetting Switch = new PostProSetting("BloomSwitch", 0f, 0f, 1f);

        [SerializeField]
        PostProSetting Bloom = new PostProSetting("Bloom", 1f, 0f, 1f);

        public override void Execute(PostProcessStage stage, Material material)
        {
            if (Switch.Value > 0.01f)
            {
                // SmoothStep eases from 1 toward the Bloom value as Switch rises. The cap keeps 1
                // - temp nonzero, since Bloom's default of 1 would otherwise give temp = 1.
                float temp = Mathf.Min(Mathf.SmoothStep(1f, Bloom.Value, Switch.Value), 0.99f);

                material.EnableKeyword("BLOOM_ON");

                // The scale and offset together remap value x to (x - temp) / (1 - temp). For
                // example, with Bloom 0.5 and Switch 1, temp is 0.5, so the scale is 2 and the
                // offset is -1.
                material.SetFloat("_BloomScale", 1f / (1f - temp));
                material.SetFloat("_BloomOffset", -temp / (1f - temp));

                stage.PerformPass(2, material, 0);
            }
            else
            {
                material.DisableKeyword("BLOOM_ON");
            }
        }

        public override IEnumerable<PostProSetting> GetSettings()
        {
            yield return Switch;
            yield return Bloom;
        }
    }
}
