// Stand-in for Unity's UnityEngine.LayerMask: layer names to numbers; names beyond Unity's built-in ones get the next free user layer (8 and up) the first time they are asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_Names = CreateBuiltInNames();

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_Names)
            {
                for (int i = 0; i < s_Names.Length; i++)
                {
                    if (s_Names[i] == layerName)
                    {
                        return i;
                    }
                }
                // Unlike Unity, which returns -1 for a layer name not defined in the project, an
                // unknown name here takes the first free slot from 8 up and keeps it; -1 comes
                // only once all 24 such slots are taken.
                for (int i = 8; i < s_Names.Length; i++)
                {
                    if (s_Names[i] == null)
                    {
                        s_Names[i] = layerName;
                        return i;
                    }
                }
            }
            return -1;
        }

        private static string[] CreateBuiltInNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }
    }
}
