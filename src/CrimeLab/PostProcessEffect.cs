/*
 * Base type for stages that write their settings into the shared material and expose those
 * settings to the manager.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CrimeLab
{
    public abstract class PostProcessEffect : MonoBehaviour
    {
        /// <summary>
        /// Decides which stage calls Execute: true for the post-render stage, false for the
        /// pre-render stage.
        /// </summary>
        public bool Composition = true;
        public abstract void Execute(PostProcessStage stage, Material material);
        public abstract IEnumerable<PostProSetting> GetSettings();
    }
}
