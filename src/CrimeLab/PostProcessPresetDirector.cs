using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace CrimeLab
{
    /// <summary>
    /// Tween state for one named value: it moves from Start to Finish as Position goes from 0 to 1,
    /// shaped by a curve. It is a struct, so code that holds it in a list must write each changed
    /// copy back.
    /// </summary>
    [System.Serializable]
    public struct PostProcessPresetBlend
    {
        public string Name;
        public Material Material;

        public float Default;
        public float Start;
        public float Finish;
        public float Position;
        public float Scale;

        /// <summary>
        /// Jumps straight to the finished state, from 0 to target at Position 1; the time argument
        /// is not read.
        /// </summary>
        public void Sample(float target, float time)
        {
            Position = 1.0f;
            Start = 0;
            Finish = target;
            Scale = 1f;
        }

        /// <summary>
        /// Restarts the tween from the current value, so a retarget mid-blend continues without a
        /// jump.
        /// </summary>
        public void Reset(AnimationCurve curve, float target, float time)
        {
            const float MinDuration = 0.15f;

            // Also advances Position by one frame before it is reset to 0.
            Start = Lerp(curve);
            Finish = target;
            // Time 0.5 gives Scale 2, so the blend ends after 0.5 s. Time 0 is clamped to 0.15 s,
            // giving Scale ≈ 6.67.
            Scale = 1 / Math.Max(time, MinDuration);
            Position = 0f;
        }

        /// <summary>
        /// Advances Position by this frame's time and clamps it at 1, so later calls keep returning
        /// Finish.
        /// </summary>
        public float Lerp(AnimationCurve curve)
        {
            Position = Math.Min(1f, Position + Time.deltaTime * Scale);

            return Mathf.Lerp(Start, Finish, curve.Evaluate(Position));
        }
    }

    public class PostProcessPresetDirector : PostProcessDirector
    {
        [SerializeField]
        public AnimationCurve RatioCurve = new AnimationCurve();

        /// <summary>
        /// One blend per manager setting; its value is added as an offset to that setting each
        /// frame.
        /// </summary>
        [System.NonSerialized]
        List<PostProcessPresetBlend> m_globalBlends = new List<PostProcessPresetBlend>();

        /// <summary>
        /// One blend for each distinct pair of material and setting name whose property the
        /// material has; Default holds the property's value at Start.
        /// </summary>
        [System.NonSerialized]
        List<PostProcessPresetBlend> m_modelBlends = new List<PostProcessPresetBlend>();

        /// <summary>
        /// Selects which renderers' materials get their own blends.
        /// </summary>
        [SerializeField]
        LayerMask m_layerMask = new LayerMask();

        /// <summary>
        /// Setting names come from the effects, not the manager's table, so this does not depend on
        /// the manager's Start running first.
        /// </summary>
        void Start()
        {
            foreach (var setting in PostProcessManager.Instance.Settings)
            {
                m_globalBlends.Add(new PostProcessPresetBlend() { Name = setting.Name });
            }


            foreach (var globalBlend in m_globalBlends)
            {
                foreach (var renderer in GetElligableRenderers())
                {
                    foreach (var material in renderer.sharedMaterials)
                    {
                        if (material == null) { continue; }

                        // The same material can appear on many renderers, so an existing material
                        // and name pair is skipped.
                        if (m_modelBlends.Any(i => material == i.Material && i.Name == globalBlend.Name)) { continue; }

                        if (material.HasProperty(globalBlend.Name))
                        {
                            var blend = globalBlend;

                            blend.Material = material;
                            // The copy keeps the global blend's zero Start and Finish, so the
                            // material keeps its authored value until a preset targets it.
                            blend.Default = material.GetFloat(blend.Name);

                            m_modelBlends.Add(blend);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Retargets every blend whose name the preset defines. A NaN target means the preset does
        /// not set that name, and the blend continues as before.
        /// </summary>
        public void SetTargetPresets(PostProcessPresetGroup preset)
        {
            {
                for (int i = 0; i < m_globalBlends.Count; ++i)
                {
                    var blend = m_globalBlends[i];
                    float target = preset.GetBlendTarget(blend.Name);

                    if (!float.IsNaN(target))
                    {
                        blend.Reset(RatioCurve, target, preset.Duration);
                    }

                    // The list indexer returns a copy, so without this write-back the reset would
                    // be lost.
                    m_globalBlends[i] = blend;
                }
            }

            {
                for (int i = 0; i < m_modelBlends.Count; ++i)
                {
                    var blend = m_modelBlends[i];
                    float target = preset.GetBlendTarget(blend.Name);

                    // Excluded materials keep their current tween even when the preset names their
                    // property.
                    if (!preset.IsMaterialExcluded(blend.Material) && !float.IsNaN(target))
                    {
                        blend.Reset(RatioCurve, target, preset.Duration);
                    }

                    m_modelBlends[i] = blend;
                }
            }
        }

        /// <summary>
        /// Same selection as SetTargetPresets, but matching blends snap to the target instead of
        /// blending.
        /// </summary>
        public void SampleTargetPresets(PostProcessPresetGroup preset, float scale)
        {
            {
                for (int i = 0; i < m_globalBlends.Count; ++i)
                {
                    var blend = m_globalBlends[i];
                    float target = preset.GetBlendTarget(blend.Name);

                    if (!float.IsNaN(target))
                    {
                        blend.Sample(target, scale);
                    }

                    m_globalBlends[i] = blend;
                }
            }

            {
                for (int i = 0; i < m_modelBlends.Count; ++i)
                {
                    var blend = m_modelBlends[i];
                    float target = preset.GetBlendTarget(blend.Name);

                    if (!preset.IsMaterialExcluded(blend.Material) && !float.IsNaN(target))
                    {
                        blend.Sample(target, scale);
                    }

                    m_modelBlends[i] = blend;
                }
            }
        }

        /// <summary>
        /// Advances each blend one frame and applies it: globals as offsets to the freshly reset
        /// settings, materials as Default plus the offset.
        /// </summary>
        public override void OnProcess(PostProcessManager manager)
        {
            for (int i = 0; i < m_globalBlends.Count; ++i)
            {
                var blend = m_globalBlends[i];

                manager.Modify(blend.Name, 1.0f, blend.Lerp(RatioCurve));

                m_globalBlends[i] = blend;
            }

            for (int i = 0; i < m_modelBlends.Count; ++i)
            {
                var blend = m_modelBlends[i];
                var material = blend.Material;

                // Writes straight to the shared material, so every renderer using it changes.
                material.SetFloat(blend.Name, blend.Default + blend.Lerp(RatioCurve));

                m_modelBlends[i] = blend;
            }
        }

        /// <summary>
        /// Finds every renderer in the scene once per call; Start calls it again for each setting
        /// name.
        /// </summary>
        IEnumerable<Renderer> GetElligableRenderers()
        {
            foreach (var renderer in UnityEngine.Object.FindObjectsOfType<Renderer>())
            {
                if (renderer.gameObject.IsMaskedBy(m_layerMask))
                {
                    yield return renderer;
                }
            }
        }
    }
}
