using UnityEngine;
using UnityEngine.UI;
using board.monster;

namespace board {
    /// <summary>
    /// Shows a location's name and the types it provides, one icon per type.
    /// </summary>
    public class LocationDisplay : MonoBehaviour {
        [SerializeField]
        private Text nameOutput;
        [SerializeField, Tooltip("One per type the location may provide; those beyond the location's types are hidden.")]
        private RawImage[] typeIcons;

        /// <summary>
        /// A null location hides the display.
        /// </summary>
        public void Initialize(LocationData locationData) {
            if (locationData == null) {
                gameObject.SetActive(false);
                return;
            }
            nameOutput.text = locationData.Name;
            for (int i = 0; i < typeIcons.Length; i++) {
                bool hasType = i < locationData.ProvidedTypes.Count;
                typeIcons[i].gameObject.SetActive(hasType);
                if (hasType) {
                    Type.SetTypeIcon(typeIcons[i], locationData.ProvidedTypes[i].ToString());
                }
            }
        }
    }
}
