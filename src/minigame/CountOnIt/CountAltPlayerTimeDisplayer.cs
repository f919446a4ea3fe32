/*
 * Drives one player's time and score panel in the timing minigame. Initialize tints texts and
 * materials in the player's colors. Each round then runs OnRoundStart, OnInputGiven when that
 * player presses, ShowTime with the measured time and ShowScore with the round points; ShowScore
 * is called again with isGameOver true for the final total.
 */
using audio;
using core;
using player;
using shared.initialize;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.CountOnIt {
	public class CountAltPlayerTimeDisplayer : MonoBehaviour, IInitializeWithPlayerProfile {
		PlayerProfile playerProfile;

		[SerializeField]
		Text showOnCounting = default;
		[SerializeField]
		Text showOnPress = default;
		[SerializeField]
		Text timeOutput = default;

		[SerializeField]
		Renderer recolorMe = default;
		[SerializeField, Tooltip("A scrolling background for the score/time output, just cosmetic.")]
		Graphic gridOutput = default;

		[SerializeField]
		AudioPlayer sfxReveal = default;

		static readonly Color32 scoreColor_low = Color.white;
		static readonly Color32 scoreColor_mid = new Color32(248, 216, 120, 255);
		static readonly Color32 scoreColor_max = new Color32(248, 184, 0, 255);

		public void Initialize(PlayerProfile playerProfile) {
			this.playerProfile = playerProfile;

			Color mainColor = playerProfile.GetPrimaryColorLighter();

			showOnCounting.color = mainColor;
			showOnPress.color = mainColor;
			timeOutput.color = mainColor;
			
			// Clones the material first so recoloring changes only this panel, not every renderer
			// sharing the material.
			recolorMe.material = Instantiate(recolorMe.material);
			recolorMe.material.JustRecolorWhole(playerProfile.GetPrimaryColor());

			// Grid lines and background use the player's colors at a quarter brightness.
			Color32 darkLineColor = ((Color32)playerProfile.GetPrimaryColor()).MultiplyBy(0.25f);
			Color32 darkBGColor = ((Color32)playerProfile.GetSecondaryColor()).MultiplyBy(0.25f);
			gridOutput.material = gridOutput.material.GetRecoloredSections(darkLineColor, darkBGColor);
			gridOutput.enabled = false;
		}

		public void OnRoundStart() {
			timeOutput.text = null;
			timeOutput.color = Color.white;

			showOnCounting.enabled = true;
			gridOutput.enabled = true;
		}
		public void OnInputGiven() {
			showOnCounting.enabled = false;
			showOnPress.enabled = true;
			gridOutput.enabled = false;
		}
		public void ShowTime(float time) {
			showOnPress.enabled = false;
			// Two integer digits: 5.23 shows as 05.23.
			timeOutput.text = time.ToString("00.00");
			sfxReveal.Play();
		}
		public void ShowScore(int score, bool isGameOver) {
			// Round scores show a sign, 27 as +27; the final total uses three digits, 87 as 087.
			timeOutput.text = score.ToString(isGameOver ? "000" : "+00");
			// Round scores below 10 use scoreColor_low, 10 to 29 scoreColor_mid, 30 and above
			// scoreColor_max; the final total uses the lighter player color.
			timeOutput.color = isGameOver ? (Color32)playerProfile.GetPrimaryColorLighter() :
											score < 10 ? scoreColor_low :
											score < 30 ? scoreColor_mid :
											scoreColor_max;
			// The grid background returns only for a positive score.
			if (score > 0) {
				gridOutput.enabled = true;
			}
		}
	}
}
