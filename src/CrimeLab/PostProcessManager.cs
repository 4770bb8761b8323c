/*
 * Hub of the post-processing chain. It owns the shared material, the two camera stages and a
 * name-indexed table of every effect's settings. Each Update resets all settings to their defaults
 * and lets the active directors modify them in chain order. Each stage then calls back, and the
 * effects matching that stage write the settings into the material.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace CrimeLab
{
    public sealed class PostProcessManager : MonoBehaviour
    {
        public Material Material;

        [UnityEngine.SerializeField]
        public PostProcessStage PreRenderStage;

        [UnityEngine.SerializeField]
        public PostProcessStage PostRenderStage;

        [UnityEngine.SerializeField]
        PostProcessEffect[] m_effectChain = new PostProcessEffect[0];

        [UnityEngine.SerializeField]
        PostProcessDirector[] m_directorChain = new PostProcessDirector[0];

        /// <summary>
        /// Built once in Start; SortedList.Add throws on a duplicate name, so setting names must be
        /// unique across all effects.
        /// </summary>
        [System.NonSerialized]
        SortedList<string, PostProSetting> m_settingsTable = new SortedList<string, PostProSetting>();

        void Awake()
        {
        }

        void Start()
        {
            foreach (var setting in Settings)
            {
                m_settingsTable.Add(setting.Name, setting);
            }

            // Both stages need this link before their render callbacks can reach OnStageUpdated.
            PostRenderStage.PostProcessor = this;
            PreRenderStage.PostProcessor = this;
        }

        public void Update()
        {
            {
                // Resetting first means each director's changes apply to a single frame and never
                // accumulate.
                for (int i = 0; i < m_settingsTable.Count; ++i)
                {
                    m_settingsTable.Values[i].Value = m_settingsTable.Values[i].Default;
                }
            }

            {
                // Order matters: a director that modifies with scale 0, such as QualityDirector,
                // overrides any earlier director's effect on the same setting.
                for (int i = 0; i < m_directorChain.Length; ++i)
                {
                    var director = m_directorChain[i];

                    if (director.gameObject.activeInHierarchy)
                    {
                        director.OnProcess(this);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing while the pre-render camera is disabled, even for calls from the
        /// post-render stage.
        /// </summary>
        public void OnStageUpdated(PostProcessStage stage)
        {
            if (PreRenderStage.camera.enabled)
            {
                bool is_composition_stage = (stage == PostRenderStage);

                foreach (var effect in m_effectChain)
                {
                    if (effect.Composition == is_composition_stage)
                    {
                        effect.Execute(stage, Material);
                    }
                }
            }
        }

        public void Modify(string name, float scale, float offset)
        {
            PostProSetting setting = null;

            // An unknown name is reported through ASSERT.Now.
            if (!m_settingsTable.TryGetValue(name, out setting))
            {
                ASSERT.Now(string.Format("No setting named \"{0}\"", name));
            }

            // The new value is current × scale + offset. Scale 1 adds an offset, and scale 0 sets
            // the value outright.
            setting.Modify(setting.Value * scale + offset);
        }

        public IEnumerable<PostProSetting> Settings
        {
            // Evaluated lazily on each access, in effect-chain order.
            get { return m_effectChain.SelectMany(i => i.GetSettings()); }
        }

        public static PostProcessManager Instance
        {
            // Searches the scene on every access, so callers should cache the result.
            get { return FindObjectOfType<PostProcessManager>(); }
        }
    }
}
