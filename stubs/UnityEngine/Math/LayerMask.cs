// Part of the stand-in for Unity's UnityEngine: LayerMask and the layer name table.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_LayerNames = CreateBuiltinLayerNames();

        private int m_Mask;

        public int value { get { return m_Mask; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // Layer index for a name, or -1.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < s_LayerNames.Length; i++)
            {
                if (s_LayerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        // host setting: stands in for the project's Tags and Layers settings.
        // Names a user layer (8..31); null or "" clears it.
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 8 || layer > 31)
            {
                throw new ArgumentOutOfRangeException("layer", layer, "Only user layers 8..31 can be named.");
            }
            s_LayerNames[layer] = name ?? string.Empty;
        }

        private static string[] CreateBuiltinLayerNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = string.Empty;
            }
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }
    }
}
