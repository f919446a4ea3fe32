using shared;
using UnityEngine;
using UnityEngine.UI;

namespace board.monster
{
    /// <summary>
    /// Display helpers for the types of <see cref="Types"/>.
    /// </summary>
    public static class Type
    {
        private const string typeIconPrefix_c = "Monster/shared/Types/";

        /// <summary>
        /// Shows the icon of the named type. Icon textures must not have "Stamp" in their name, as MonsterDisplay tells
        /// a met goal from an unmet one by it.
        /// </summary>
        public static void SetTypeIcon(RawImage icon, string typeName)
        {
            icon.texture = ResourceLoader.Get<Texture2D>(typeIconPrefix_c + typeName, true);
        }
    }
}
