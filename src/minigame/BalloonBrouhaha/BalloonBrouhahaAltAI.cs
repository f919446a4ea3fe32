/*
 * Drives a computer-controlled player by pulling scripted inputs one at a time from the supplied
 * delegate and pressing each for a single update. Difficulty sets the random wait between presses
 * and how many presses pass before one is deliberately made wrong. The wait before the first
 * input, and after the last input of each sequence, is stretched so the AI pauses between
 * sequences.
 */
using input;
using input.ai;
using player;
using shared;

namespace minigame.BalloonBrouhaha {
	public class BalloonBrouhahaAltAI:State {
		public delegate BalloonBrouhahaAltInputsChooser.SingleInput HowToGetNextInput(out bool isLastInSequence);

		private HowToGetNextInput howToGetNextInput;
		private float minTime;
		private float maxTime;
		private int failMin;
		private int failMax;

		private float timeUntilNextInput = -1;
		private bool isOnNewSequence = true;
		private int inputsUntilFailure = -1;

		public BalloonBrouhahaAltAI(PlayerProfile.PlayerType aiDifficulty, HowToGetNextInput howToGetNextInput) {
			this.howToGetNextInput = howToGetNextInput;

			// Hard waits 0.15–0.3 s between presses, medium 0.2–0.35 s, and any other type
			// 0.25–0.4 s.
			this.minTime = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? .15f : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? .2f : .25f;
			this.maxTime = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? .3f : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? .35f : .4f;
			// Presses before a mistake are drawn from 30–100 on hard, 25–80 on medium, and 10–40
			// otherwise.
			this.failMin = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 30 : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 25 : 10;
			this.failMax = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 100 : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 80 : 40;

			inputsUntilFailure = core.Random.Range(failMin, failMax);
		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			base.OnUpdate(dt, out nextStates);

			if (timeUntilNextInput < 0) {
				timeUntilNextInput = core.Random.Range(minTime, maxTime);
			}

			if (isOnNewSequence) {
				// The timer was just redrawn, so a 0.2 s draw becomes 0.55 s before a sequence's
				// first input.
				timeUntilNextInput *= 2.75f;
				isOnNewSequence = false;
			}

			// Inputs are cleared every update, so a chosen press lasts only the update in which it
			// fires.
			isAButtonHit = false;
			isBButtonHit = false;
			verticalInput = 0;
			horizontalInput = 0;
			timeUntilNextInput -= dt;

			if (timeUntilNextInput < 0) {
				BalloonBrouhahaAltInputsChooser.SingleInput chosenInput = howToGetNextInput(out isOnNewSequence);
				isAButtonHit = chosenInput.firstInput == InputType.Input_ButtonA || chosenInput.secondInput == InputType.Input_ButtonA;
				isBButtonHit = chosenInput.firstInput == InputType.Input_ButtonB || chosenInput.secondInput == InputType.Input_ButtonB;
				verticalInput =
					chosenInput.firstInput == InputType.Input_Up || chosenInput.secondInput == InputType.Input_Up ? 1f :
					chosenInput.firstInput == InputType.Input_Down || chosenInput.secondInput == InputType.Input_Down ? -1f : 0f;
				horizontalInput =
					chosenInput.firstInput == InputType.Input_Right || chosenInput.secondInput == InputType.Input_Right ? 1f :
					chosenInput.firstInput == InputType.Input_Left || chosenInput.secondInput == InputType.Input_Left ? -1f : 0f;

				// A mistake inverts the whole press: each button toggles, so a step with no button
				// presses both, and directions flip sign; then the countdown is redrawn.
				if (--inputsUntilFailure <= 0) {
					isAButtonHit = !isAButtonHit;
					isBButtonHit = !isBButtonHit;
					horizontalInput = -horizontalInput;
					verticalInput = -verticalInput;
					inputsUntilFailure = core.Random.Range(failMin, failMax);
				}
			}
			return false;
		}
	}
}
