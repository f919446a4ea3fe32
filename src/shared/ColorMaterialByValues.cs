using System;
using UnityEngine;
using static core.Callbacks;

namespace shared
{
    /// <summary>
    /// Each update, sets a material's colour from a value: between two map entries the colour
    /// blends linearly, below the first or above the last it is that entry's colour. Entries are
    /// meant in ascending order of value. Stops on Dispose.
    /// </summary>
    public class ColorMaterialByValues : IDisposable
    {
        [Serializable]
        public class MapEntry
        {
            public float value;
            public Color color;

            public MapEntry(float value, Color color)
            {
                this.value = value;
                this.color = color;
            }
        }

        private readonly Material material;
        private readonly TVoid<double> getValue;
        private readonly MapEntry[] entries;
        private bool isDisposed;

        public ColorMaterialByValues(Material material, TVoid<double> getValue, params MapEntry[] entries)
        {
            this.material = material;
            this.getValue = getValue;
            this.entries = entries;
            core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);
            OnUpdate(0f);
        }

        public static Color GetColor(MapEntry[] entries, double value)
        {
            if (value <= entries[0].value)
            {
                return entries[0].color;
            }
            for (int i = 1; i < entries.Length; i++)
            {
                if (value <= entries[i].value)
                {
                    float t = (float)((value - entries[i - 1].value) / (entries[i].value - entries[i - 1].value));
                    return Color.Lerp(entries[i - 1].color, entries[i].color, t);
                }
            }
            return entries[entries.Length - 1].color;
        }

        private void OnUpdate(float dt)
        {
            material.color = GetColor(entries, getValue());
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            if (core.Game.Instance != null)
            {
                core.Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
            }
        }
    }
}
