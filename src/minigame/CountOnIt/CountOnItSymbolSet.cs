using System;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.CountOnIt {
	/// <summary>
	/// Builds one round's grid of symbols, together with the queue of questions asked about it.
	/// </summary>
	public class CountOnItSymbolSet {
		// Static definitions
		private static List<Texture2D> possibleIcons_s;

		/// <summary>
		/// The number of icons which could potentially be displayed, regardless of their count.
		/// </summary>
		private const int numIconsAvailable_c = 6;

		/// <summary>
		/// The highest index into the valid symbol counts that a set can start from before any increase.
		/// </summary>
		private const int baseSymbolMaxIndex_c = 2;
		// END: static definitions

		// Instance definitions
		private CountOnItSymbolSet(List<Texture2D> iconsToShow, List<CountOnItQuestion> questions, Transform symbolObjectContainer, float displayDuration, int numRows) {
			relatedQuestions = new Queue<CountOnItQuestion>(questions);
			numQuestionsOriginal = questions.Count;
			symbolDisplayDuration = displayDuration;
			symbolObjects = new List<CountOnItSymbol>();

			// Create Symbol objects
			for (int i = 0; i < iconsToShow.Count; i++) { // I is the index but also the ID
				GameObject createdObj = shared.ResourceLoader.Instantiate("Minigame/CountOnIt/SymbolObject", true, symbolObjectContainer);
				createdObj.SetActive(false); // Just for no flickering on start

				CountOnItSymbol symbolObject = createdObj.GetComponentOrThrow<CountOnItSymbol>();
				symbolObject.Initialize(iconsToShow[i]); // Symbol object resizes itself to fit

				symbolObjects.Add(symbolObject);
			}
			float objectSize = 2f;
			// Position based on length in a row.
			int numPerRow = iconsToShow.Count / numRows;
			float left = -((numPerRow - 1) * objectSize) / 2f;
			// With the counts in validSymbolCounts_c and the row count TryCreate picks, this
			// division is always exact, so it equals numRows.
			int numRowsActual = iconsToShow.Count / numPerRow; // Might be higher than numRows due to rounding
			float top = (numRowsActual - 1) * objectSize / 2f;
			for (int y = 0; y < numRowsActual; y++) {
				for (int x = 0; x < numPerRow; x++) {
					int objIterator = (y * numPerRow) + x;
					symbolObjects[objIterator].transform.localPosition = new Vector3(left + (x * objectSize), top - (y * objectSize), 0f);
				}
			}
		}

		public bool AreSymbolsMoving { get; private set; }

		public static void Initialize(List<Texture2D> possibleSymbols) {
			possibleIcons_s = new List<Texture2D>();

			possibleIcons_s.AddRange(possibleSymbols);
		}

		// Public members
		public List<CountOnItSymbol> symbolObjects {
			get; private set;
		}
		public float symbolDisplayDuration {
			get; private set;
		}
		public Queue<CountOnItQuestion> relatedQuestions {
			get; private set;
		}

		/// <summary>
		/// Whether exactly one question has been taken from the queue so far
		/// </summary>
		public bool HasGivenOnlyFirstQuestion {
			get {
				// With 3 questions, this is true when 2 remain queued.
				return relatedQuestions.Count == (numQuestionsOriginal - 1);
			}
		}
		public bool HasGivenLastQuestion {
			get {
				return relatedQuestions.Count == 0;
			}
		}
		private int numQuestionsOriginal;

		private readonly static List<int> validSymbolCounts_c = new List<int>() {
			12, 14, 15, 16, 18, 20, 21, 24
		};

		private void PrepareFlippingSymbols(int numToFlip, float maxTimeBeforeFlipping, List<Texture2D> validPreFlipIcons) {
			List<int> toFlip = new List<int>();
			// Duplicate draws are dropped rather than redrawn, so fewer than numToFlip symbols may
			// flip.
			for (int i = 0; i < numToFlip; i++) {
				int index = core.Random.Range(0, symbolObjects.Count);
				if (!toFlip.Contains(index)) { // Each index appears only once
					toFlip.Add(index);
				}
			}
			for (int i = 0; i < toFlip.Count; i++) {
				symbolObjects[toFlip[i]].PrepareToFlip(maxTimeBeforeFlipping, validPreFlipIcons);
			}
		}
		private void PrepareVelocitySymbols(int numToMove, float minSpeed, float maxSpeed) {
			List<int> candidateIndices = new List<int>();
			for (int i = 0; i < symbolObjects.Count; i++) {
				candidateIndices.Add(i);
			}
			// Shuffling and taking the first numToMove keeps the moving symbols distinct.
			// numToMove must not exceed the symbol count.
			candidateIndices.Shuffle();
			for (int i = 0; i < numToMove; i++) {
				CountOnItSymbol symbol = symbolObjects[candidateIndices[i]];
				// Random direction is normalized then multiplied by a random speed after being given bounds.
				symbol.AddVelocity(core.Random.RangeVector(-Vector2.one, Vector2.one).normalized * core.Random.Range(minSpeed, maxSpeed));
				// Bump moving symbols back so they appear above the static ones
				symbol.transform.position = symbol.transform.position.AddTo(z: -0.1f);
			}
		}

		public static bool TryCreate(Transform symbolObjectContainer, int roundNumberIndex, int numRounds, int numQuestionsToSelect, int numQuestionsSelectedSoFar, CountOnItController.CountCurrentSessionStats currentSessionStats, out CountOnItSymbolSet createdSet) {
			createdSet = null;

			const int startingDifficulty = 5;
			const int maximumDifficulty = 100;

			int numSymbols;
			// Determine symbols used in the challenge
			int numMandatorySymbols = 3; // IE unique symbols which will appear even in the simplest rounds.
			// Difficulty is a budget that each later feature spends. With 5 rounds, index 0 gives
			// 20 - 5 = 15 and index 1 gives 40.
			int difficulty = (int)(((float)roundNumberIndex + 1f) / numRounds * maximumDifficulty) - (roundNumberIndex == 0 ? startingDifficulty : 0);

			// Each bump moves the count up one entry in validSymbolCounts_c and costs 5
			// difficulty. It is capped so the index stays within the list.
			int numBaseSymbolSizesToIncrease = core.Random.Range(0, Math.Min(difficulty / 5, validSymbolCounts_c.Count - baseSymbolMaxIndex_c)); // How many of the "base" numbers to bump up. Bumps higher variety in symbol numbers
			difficulty -= (numBaseSymbolSizesToIncrease * 5);
			numSymbols = validSymbolCounts_c[core.Random.Range(0, baseSymbolMaxIndex_c + 1) + numBaseSymbolSizesToIncrease];

			// Adds 0 to 2 extra distinct symbols at 10 difficulty each, so possibleIcons_s needs
			// at least 5 entries.
			int numSecondarySymbols = core.Random.Range(0, Math.Min(difficulty / 10, 2) + 1);
			difficulty -= numSecondarySymbols * 10;

			numMandatorySymbols += numSecondarySymbols;

			List<Texture2D> mandatorySymbols = new List<Texture2D>(numMandatorySymbols);
			List<Texture2D> symbolsToShow = new List<Texture2D>(numSymbols);
			possibleIcons_s.Shuffle();
			for (int i = 0; i < numMandatorySymbols; i++) {
				mandatorySymbols.Add(possibleIcons_s[i]);
			}
			for (int i = 0; i < numMandatorySymbols; i++) {
				// Placing one of each first guarantees every mandatory symbol appears at least
				// once. The smallest count, 12, covers all five.
				symbolsToShow.Add(mandatorySymbols[i]); // Place the mandatory symbols first
			}
			for (int i = numMandatorySymbols; i < numSymbols; i++) {
				symbolsToShow.Add(mandatorySymbols[core.Random.Range(0, numMandatorySymbols)]);
			}
			symbolsToShow.Shuffle(); // Now shuffle again

			List<CountOnItQuestion> selectedQuestions;
			// 3 rows if the count divides by 3, else 4 if it divides by 4, else 2. For example, 16
			// gives 4 rows and 14 gives 2.
			int questionRows = (numSymbols % 3 == 0 ? 3 : (numSymbols % 4 == 0 ? 4 : 2));
			bool? askingAboutMovingSymbols;
			if (!CountOnItQuestion.FindQuestionsForSymbolSet(symbolsToShow, mandatorySymbols, numQuestionsToSelect, numQuestionsSelectedSoFar, questionRows, currentSessionStats, out selectedQuestions, out askingAboutMovingSymbols)) {
				return false;
			}

			// Flipping / velocity
			if (roundNumberIndex == 0) {
				askingAboutMovingSymbols = null; // The first round never has moving symbols
			}
			int numFlippingSymbols = 0;
			int numMovingSymbols = 0;
			// Determine if the first question is asking about moving symbols, setting the number of them in place of the random number.
			// This means  the player knows how many symbols there are and does not have to count them
			if (askingAboutMovingSymbols.HasValue) {
				if (askingAboutMovingSymbols.Value || core.Random.Range(0, 8) == 0) { // Show moving symbols in about one of every eight sets
					if (!currentSessionStats.hasHadMovingSymbols) { // Only show moving symbols once
						// A ratio of 0.25 with 16 symbols gives ceil(4.0) = 4 movers and costs
						// ceil(3.75) = 4 difficulty.
						float ratio_movingSymbols = core.Random.Range(0.1f, Math.Min(difficulty / 15f, 1f)); // Not too many, can be glitchy
						numMovingSymbols = (int)Math.Ceiling(ratio_movingSymbols * numSymbols);
						difficulty -= (int)Math.Ceiling(ratio_movingSymbols * 15);
					}
				}
			}

			// Other movement can be randomly assigned
			numFlippingSymbols = core.Random.Range(0, Math.Min(difficulty / 15, 5) + 1);
			difficulty -= numFlippingSymbols * 15;

			// Actually create the symbol set!
			float symbolToFlipMaxRandDuration = 10f + ((float)numSymbols - validSymbolCounts_c[0]) / 4f; // When there are more symbols, the longer the display duration.
			symbolToFlipMaxRandDuration *= 1f - ((float)difficulty / (maximumDifficulty * 2f)); // Lower the display duration as it gets more difficult
			createdSet = new CountOnItSymbolSet(symbolsToShow, selectedQuestions, symbolObjectContainer, symbolToFlipMaxRandDuration, questionRows);

			// Set up flipping/moving symbols
			createdSet.PrepareFlippingSymbols(numFlippingSymbols, symbolToFlipMaxRandDuration - 2.5f, mandatorySymbols);
			createdSet.PrepareVelocitySymbols(numMovingSymbols, 0.5f, 3.0f);
			createdSet.AreSymbolsMoving = numMovingSymbols > 0;

			// Tell any corresponding questions what the right values are
			for (int i = 0; i < selectedQuestions.Count; i++) {
				// Let HowManyMoving know the answer.
				if (selectedQuestions[i].questionType == CountOnItQuestion.QuestionType.HowManyMoving) {
					selectedQuestions[i].SetIntAnswerAfterQuestions(numMovingSymbols);
				}

				// Let the session know it's been asked
				if (selectedQuestions[i].questionType == CountOnItQuestion.QuestionType.QuestionNumber) {
					currentSessionStats.hasAskedQuestionNumber = true;
				}
			}

			// Together with the check on hasHadMovingSymbols, this limits moving symbols to one
			// set per session.
			if (createdSet.AreSymbolsMoving) {
				currentSessionStats.hasHadMovingSymbols = true;
			}

			return true;
		}

		public void SetSymbolVisibility(bool shouldDisplay) {
			for (int i = 0; i < symbolObjects.Count; i++) {
				symbolObjects[i].gameObject.SetActive(shouldDisplay);
			}
		}
	}
}
