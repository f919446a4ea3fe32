/*
 * Shows the highlighted character in one player's info panel: the name, a bio text, a tint on the
 * listed graphics and the particles, and an AI difficulty label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ui.mainMenu {
	public class CharacterSelectInfo : MonoBehaviour {
		[SerializeField]
		private Text nameOutput;
		[SerializeField]
		private Text bioOutput;
		[SerializeField]
		private Graphic[] toRecolor;
		[SerializeField]
		private ParticleSystem selectParticles;
		[SerializeField]
		private UnityEngine.UI.Text difficultyOutput;

		#region LOGIC METHODS
		public void DisplayCharacter(string name, Color color) {
			nameOutput.text = !string.IsNullOrEmpty(name) ? name : "-";
			bioOutput.text = !string.IsNullOrEmpty(name) ? name + "Bio" : string.Empty;
			for(int i = 0; i < toRecolor.Length; i++) {
				toRecolor[i].color = color;
			}

			var main = selectParticles.main;
			main.startColor = color;
		}

		public void SetAIText(player.PlayerProfile.PlayerType? aiType) {
			// Null or Human clears the label; any other type shows its enum name after the prefix,
			// so AI_Easy gives "AIAbbrv AI_Easy".
			difficultyOutput.text = (!aiType.HasValue || (aiType.Value == player.PlayerProfile.PlayerType.Human && aiType.HasValue)) ? string.Empty : "AIAbbrv " + aiType.ToString();
		}
		#endregion
	}
}
