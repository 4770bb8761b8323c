/*
 * Holds named blend presets and a set of materials gathered from a resolved model. Start asks
 * Model to run a callback that collects the shared materials of every MeshRenderer under the
 * resolved object. The collection is skipped if Materials is already set. GetBlendTarget looks up
 * a preset offset by name. IsMaterialExcluded tests membership and returns false until Materials
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Belviro.Core;

namespace CrimeLab
{
    public class PostProcessPresetGroup : MonoBehaviour
    {
        public PostProcessPreset[] Adjustments = new PostProcessPreset[0];
        public float Duration = 1f;

        public RuntimeIdentity Model;

        public HashSet<Material> Materials;

        public void Start()
        {
            if (Model != null && Materials == null)
            {
                Model.WhenResolved((GameObject go) =>
                {
                    // Passing true includes renderers on inactive children.
                    Materials = GetMaterialSet(go.GetComponentsInChildren<MeshRenderer>(true));
                });
            }
        }

        public float GetBlendTarget(string name)
        {
            // With duplicate names, the first matching preset wins.
            for (int i = 0; i < Adjustments.Length; ++i)
            {
                if (name == Adjustments[i].Name)
                {
                    return Adjustments[i].Offset;
                }
            }

            // NaN signals that no preset has this name. Callers can detect it with float.IsNaN.
            return float.NaN;
        }

        static HashSet<Material> GetMaterialSet(IEnumerable<Renderer> renderers)
        {
            // The HashSet removes materials shared by several renderers or slots.
            return new HashSet<Material>(renderers.SelectMany(i => i.sharedMaterials));
        }

        public bool IsMaterialExcluded(Material material)
        {
            return Materials != null && Materials.Contains(material);
        }
    }
}
