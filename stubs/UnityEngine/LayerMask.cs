// Stand-in for the engine (UnityEngine): layer masks and the layer names. The engine reads user layer names
// from the project's settings, which are not here: the built-in names are fixed, and a user layer name asked
// for the first time takes the next free user slot (8..31), so each name keeps one index for the run.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;

        private static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static string LayerToName(int layer)
        {
            lock (s_Names) return layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";
        }

        /// <summary>-1 for an empty name, or when all 24 user slots are taken.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int i = Array.IndexOf(s_Names, layerName);
                if (i >= 0) return i;
                for (i = 8; i < 32; i++)
                    if (s_Names[i] == null) { s_Names[i] = layerName; return i; }
                return -1;
            }
        }
    }
}
