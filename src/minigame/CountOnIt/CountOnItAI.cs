namespace minigame.CountOnIt
{
	using core;
	using input.ai;
	using player;
	using System.Collections.Generic;
	using time;

	/// <summary>
	/// AI implementation for the Count On It mingame. It actually just needs to behave like 
	/// a human player handling a simple input from the selection UI.
	/// </summary>
	public class CountOnItAI : State
	{
		/// <summary>
		/// Counts down each update; the stored input fires on the frame it crosses zero.
		/// </summary>
		private float selectionTimeCurrent  = -1f;
		private float selectionTimeMin;
		private float selectionTimeMax;
		private bool isSelecting;
		private string inputToSelect;
		private bool hasBeenDisposed;
		List<bool> questionsToGetCorrect = new List<bool>();

		/// <summary>
		/// Create a new AI instance.
		/// </summary>
		/// <param name="aiDifficulty">The AI difficulty level, which sets how fast and how accurately the AI answers.</param>
		public CountOnItAI(PlayerProfile.PlayerType aiDifficulty, int numQuestions)
		{
			this.selectionTimeMin = (aiDifficulty == PlayerProfile.PlayerType.AI_Hard) ? 1.2f :
				                    (aiDifficulty == PlayerProfile.PlayerType.AI_Medium) ? 1.5f : 2f;
			this.selectionTimeMax = (aiDifficulty == PlayerProfile.PlayerType.AI_Hard) ? 2.5f :
				                    (aiDifficulty == PlayerProfile.PlayerType.AI_Medium) ? 3f : 4f;

			// Casting truncates toward zero; for example, 10 questions on Hard gives 7 to 9
			// correct.
			int    correctCount   = (aiDifficulty == PlayerProfile.PlayerType.AI_Hard)   ? (int)Random.Range(numQuestions * 0.7f, numQuestions * 0.98f) :
									(aiDifficulty == PlayerProfile.PlayerType.AI_Medium) ? (int)Random.Range(numQuestions * 0.5f, numQuestions * 0.78f)   :
															(int)Random.Range(numQuestions * 0.3f, numQuestions * 0.6f);
			int    i              = 0;
			// The first correctCount entries are true and the rest false, and the shuffle then
			// spreads them across the questions.
			for(; i < correctCount; i++) { questionsToGetCorrect.Add(true); }
			for(; i < numQuestions; i++) { questionsToGetCorrect.Add(false); }

			questionsToGetCorrect.Shuffle();

			Game.Instance.Updater.RegisterForUpdate(this.OnUpdate);
		}

		~CountOnItAI()
		{
			this.Dispose();
		}

		public override void Dispose()
		{
			if (!this.hasBeenDisposed)
			{
				base.Dispose();
				Game.Instance.Updater.UnregisterForUpdate(this.OnUpdate);
				this.hasBeenDisposed = true;
			}

			isSelecting = false;
		}

		public override void Undispose()
		{
			if (this.hasBeenDisposed)
			{
				base.Undispose();
				Game.Instance.Updater.RegisterForUpdate(this.OnUpdate);
				this.hasBeenDisposed = false;
			}
		}

		private void OnUpdate(float dt)
		{
			State[] childStates;
			base.OnUpdate(dt, out childStates);

			// Inputs last a single frame: cleared every update, so a press set below is seen for
			// one frame only.
			this.isAButtonHit = this.isBButtonHit = false;
			this.horizontalInput = 0f;
			this.verticalInput = 0f;

			// We want to wait for a period after the input to select has been set.
			// Once we have gone long enough, we want to set all of the inputs.
			// The next frame, we want to clear the inputs, and then wait again.
			if (!this.isSelecting || string.IsNullOrEmpty(this.inputToSelect))
			{
				return;
			}

			if ((this.selectionTimeCurrent > 0f) && (this.selectionTimeCurrent - dt <= 0f))
			{
				if (this.inputToSelect.Equals("ABUTTON"))
				{
					this.isAButtonHit = true;
				}
				else if (this.inputToSelect.Equals("BBUTTON"))
				{
					this.isBButtonHit = true;
				}
				else if (this.inputToSelect.Equals("DIRECTIONLEFT"))
				{
					this.horizontalInput = -1f;
				}
				else if (this.inputToSelect.Equals("DIRECTIONRIGHT"))
				{
					this.horizontalInput = 1f;
				}
				else if (this.inputToSelect.Equals("DIRECTIONDOWN"))
				{
					this.verticalInput = -1f;
				}
				else if (this.inputToSelect.Equals("DIRECTIONUP"))
				{
					this.verticalInput = 1f;
				}
				else
				{
					Logger.Warning("CountOnItAI doesn't recognize " + this.inputToSelect + " as an input option.");
				}

				this.isSelecting = false;
				this.inputToSelect = string.Empty;
			}

			this.selectionTimeCurrent -= dt;
		}

		/// <summary>
		/// Notify the AI that it is its turn to select an answer for the current question.
		/// </summary>
		/// <param name="inputsAvailable">List of answers. The correct one is at correctInputIndex.</param>
		public void OnSelectionAvailable(IList<string> inputsAvailable, int correctInputIndex, int currentQuestionIndex)
		{
			// currentQuestionIndex must be below the numQuestions given to the constructor.
			bool shouldSelectCorrect = this.questionsToGetCorrect[currentQuestionIndex];
			if (shouldSelectCorrect)
			{
				this.inputToSelect = inputsAvailable[correctInputIndex];
			}
			else
			{
				// Draws among the Count-1 wrong answers and then skips over the correct index. For
				// example, with 4 options and the correct answer at 1, the draws 0, 1 and 2 map to
				// 0, 2 and 3.
				int incorrectOptionSelectIndex = Random.Range(0, inputsAvailable.Count - 1);
				this.inputToSelect = inputsAvailable[(incorrectOptionSelectIndex < correctInputIndex) ? incorrectOptionSelectIndex : incorrectOptionSelectIndex + 1];
			}

			this.selectionTimeCurrent = Random.Range(selectionTimeMin, selectionTimeMax);
			this.isSelecting = true;
		}
	}
}
