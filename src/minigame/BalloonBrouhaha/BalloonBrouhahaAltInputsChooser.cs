/*
 * Builds a random list of input sequences until their total input count reaches a requested
 * minimum; players later read them by index. A sequence is either a straight run of single
 * presses, played once, or a short combo of steps repeated several times. Early sequences draw
 * only from the front of the length and repeat tables, so the first is short and later ones can be
 * longer. OccurrenceCount adds one per straight run and the repeat count per combo.
 */
using core;
using System.Collections.Generic;
using input;

namespace minigame.BalloonBrouhaha {
	public class BalloonBrouhahaAltInputsChooser {
		public struct SingleInput {
			public InputType? firstInput;
			public InputType? secondInput;

			public SingleInput(InputType? input1, InputType? input2) {
				firstInput = input1;
				secondInput = input2;
			}
		}

		/// <summary>
		/// A straight run keeps occurrences at 1; a combo stores how many times its steps repeat.
		/// </summary>
		public class SingleSequence {
			public bool isCombo = false;
			public int occurrences = 1;
			public List<SingleInput> inputs = new List<SingleInput>();
		}

		private static readonly List<int> comboLengths_c = new List<int> { 3, 3, 4, 4, 4, 5, 5 };
		private static readonly List<int> comboOccurrences_c = new List<int> { 4, 5, 5, 5, 6, 6, 7, 7, 8 };
		private static readonly List<int> straightLengths_c = new List<int> { 7, 8, 8, 9, 9, 9, 10, 10, 10, 11, 11, 12, 12, 13, 13, 14, 15, 16 };

		public int OccurrenceCount { get; private set; }

		private List<SingleSequence> chosenSequences = null;

		/// <summary>
		/// TryChoose must have run first; an out-of-range index gives false and a null output.
		/// </summary>
		public bool TryGetSequence(int sequenceIndex, out SingleSequence output) {
			output = null;
			if (sequenceIndex < 0 || sequenceIndex >= chosenSequences.Count)
				return false;
			output = chosenSequences[sequenceIndex];
			return true;
		}

		public void TryChoose(int minInputCount) {
			chosenSequences = new List<SingleSequence>();

			int inputCount = 0;
			int sequenceIndex = 0;
			while (inputCount < minInputCount) {
				SingleSequence newSequence = new SingleSequence();
				// The number of sequence options grows, so controls the multiplier when fetching random inputs
				double lastIndexMultiplier = System.Math.Min(1, .3 + sequenceIndex / 2.5);

				if (Random.Bool()) {
					int lastStraightLengthIndex = (int)(straightLengths_c.Count * lastIndexMultiplier);
					int straightLength = straightLengths_c[Random.Range(0, lastStraightLengthIndex)];
					newSequence.isCombo = false;

					// Fails if: no direction input, no button input, or one input is used more than a third of the time plus one
					List<InputType> chosenInputs = new List<InputType>();
					do {
						// Counts how often each of the six input values was drawn, for the checks
						// below.
						var placementTracker = new List<byte>(new byte[] { 0, 0, 0, 0, 0, 0 });
						for (int i = 0; i < straightLength; ++i) {
							InputType chosenRandomInput = (InputType)Random.Range(0, 6);
							chosenInputs.Add(chosenRandomInput);
							placementTracker[(int)chosenRandomInput]++;
						}

						bool foundA = false, foundB = false, foundAtLeast1FourCountInput = false;
						for (int i = 0; i < placementTracker.Count; i++) {
							if (i <= 3 && placementTracker[i] > 0)
								foundA = true;
							if (i >= 4 && placementTracker[i] > 0)
								foundB = true;
							// For length 9 the limit is 4, so a fifth use of one input rejects the
							// whole draw.
							if (placementTracker[i] > straightLength / 3.0 + 1)
								foundAtLeast1FourCountInput = true;
						}

						if (!foundA || !foundB || foundAtLeast1FourCountInput) {
							chosenInputs.Clear();
						}
					} while (chosenInputs.Count == 0);

					for (int i = 0; i < chosenInputs.Count; ++i) {
						newSequence.inputs.Add(new SingleInput(chosenInputs[i], null));
					}
					inputCount += straightLength;
					OccurrenceCount += 1;
					sequenceIndex++;
				} else {
					int lastComboLengthIndex = (int)(comboLengths_c.Count * lastIndexMultiplier);
					int lastComboOccurrencesIndex = (int)(comboOccurrences_c.Count * lastIndexMultiplier);
					int comboLength = comboLengths_c[Random.Range(0, lastComboLengthIndex)];
					int occurrences = comboOccurrences_c[Random.Range(0, lastComboOccurrencesIndex)];
					newSequence.isCombo = true;
					newSequence.occurrences = occurrences;

					// Reroll if: the same pair was already chosen twice
					// The last input is forced to a direction plus a button if no such pair was chosen yet
					bool foundComboWeakerThanThirdOfInputs = false;
					var foundPairs = new Dictionary<byte, bool>();
					bool hasRandomOverride = false;
					for (int i = 0; i < comboLength; ++i) {
						// The button roll's upper limit drops to 6 when the direction roll gives
						// none, so the no-button value 6 is only ever paired with a direction.
						int xAxisRandom = Random.Range(-1, 4);
						int yAxisRandom = Random.Range(4, xAxisRandom == -1 ? 6 : 7);
						if (i == comboLength - 1 && !foundComboWeakerThanThirdOfInputs) {
							xAxisRandom = Random.Range(0, 4);
							yAxisRandom = Random.Range(4, 6);
							hasRandomOverride = true;
						}
						// Encodes the pair as one key, e.g. direction 2 with button 5 gives 35.
						byte inputKey = (byte)(((xAxisRandom + 1) * 10) + yAxisRandom);
						if (!foundPairs.ContainsKey(inputKey))
							foundPairs.Add(inputKey, false);
						else if (!foundPairs[inputKey]) { // a pair may appear at most twice
							foundPairs[inputKey] = true;
						} else {
							// Repeats this step with a new roll instead of keeping a third use of
							// the pair.
							--i;
							continue;
						}
						var newInput = new SingleInput(xAxisRandom == -1 ? (InputType?)null : (InputType)xAxisRandom, yAxisRandom == 6 ? (InputType?)null : (InputType)yAxisRandom); // -1 and 6 stand for no input
						newSequence.inputs.Add(newInput);
						foundComboWeakerThanThirdOfInputs = foundComboWeakerThanThirdOfInputs || (xAxisRandom >= 0 && yAxisRandom != 6);
					}
					// Shuffling keeps the forced pair from always being the last step.
					if (hasRandomOverride)
						newSequence.inputs.Shuffle();

					// A combo of length 3 repeated 5 times adds 15 inputs.
					inputCount += comboLength * occurrences;
					OccurrenceCount += occurrences;
					sequenceIndex++;
				}
				chosenSequences.Add(newSequence);
			}
		}
	}
}
