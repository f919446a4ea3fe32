/*
 * Runs one player's side of a burger-building card minigame: a cursor moved by the Movement2D
 * component hovers cards through forwarded collision events, and the A button picks the hovered
 * card. Each picked ingredient is added to currentCards and shown as a small image on the burger
 * meter. Picking a bun ends the round: the whole stack swoops into place and the controller is
 * told through onBurgerComplete. Initialize must run before anything else, because it builds the
 * A-button command, finds the hand animator and caches the fade group that later methods use.
 * Scoring then hands the cards to the score runner, and EndScoringSequence clears them and reports
 * the final score.
 */
using core;
using core.command;
using audio;
using player;
using shared;
using shared.move;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.Lootenanny
{
	public class LootenannyAltPlayer : MinigamePlayer, IHaveCollisionProxy
	{
		[SerializeField][Tooltip("The directional movement component for the cursor.")]
		Movement2D movementComponent;
		PlayerHandAnimator handAnimator;
		[SerializeField][Tooltip("Animation state might not match en/disabling input due to hand animations, but this will fade when input is disabled.")]
		CanvasGroup cursorCanvasGroup;
		LootenannyAltCard currentlyOverCard;
		[SerializeField][Tooltip("Should be Filled.")]
		Image waterRemainingBar;
		[SerializeField]
		Text waterRemainingText;
		List<LootenannyAltCard> currentCards = new List<LootenannyAltCard>();
		/// <summary>
		/// Full water amount, used as the denominator of the water bar.
		/// </summary>
		const int waterInitial_c = 10000;
		int waterCurrent;
		[SerializeField][Tooltip("Should be Filled.")]
		Image burgerMeterFill;
		[SerializeField]
		Image burgerBunWarning;
		[SerializeField]
		RectTransform burgerBunFill;
		[SerializeField]
		RectTransform burgerContentsContainer;
		List<GameObject> burgerContentsVisualObjects;
		CanvasGroup burgerFade;
		[SerializeField][Tooltip("Managed by the controller, but the player score sequence needs to get its position.")]
		RectTransform scoreOutput;
		[SerializeField][Tooltip("In order from bottom to top, and aligned with the burger meter, images to which to output ingredients as they are obtained.")]
		RawImage[] burgerIngredientOutputs;
		[SerializeField][Tooltip("Since these are the same each time, they can be set in advance.")]
		Image burgerBunTopOutput;
		[SerializeField][Tooltip("Since these are the same each time, they can be set in advance.")]
		Image burgerBunBottomOutput;
		/// <summary>
		/// Counts every card in currentCards, bun included. Only a bun can be added once seven are
		/// held, so burgerIngredientOutputs needs seven entries for the ingredient slots.
		/// </summary>
		public const int maxCardsPerBurger_c = 7;
		[SerializeField]
		LootenannyAltPlayerScoreRunner myScoreRunner;
		Vector3 initialPosition;
		[SerializeField][Tooltip("Target position for a selected ingredient animating towards the burger.")]
		Vector3 cardLerpTarget;
		[SerializeField]
		AudioPlayer sfxCardSelect;
		[SerializeField]
		AudioPlayer sfxBunSplat;

		public List<LootenannyAltCard> CurrentCards
		{
			get
			{
				return currentCards;
			}
		}

		public int WaterCurrent
		{
			get
			{
				return waterCurrent;
			}
			set
			{
				waterCurrent = value;
				// For example, 2500 water fills a quarter of the bar. Values above 10000 show as a
				// full bar, and negative values show as an empty one.
				waterRemainingBar.fillAmount = Mathf.Clamp01(waterCurrent / (float)waterInitial_c);
				waterRemainingText.text = waterCurrent + "LiterAbbrv";
			}
		}

		public RectTransform ScoreOutput
		{
			get
			{
				return scoreOutput;
			}
		}

		public bool IsInputEnabled { get; private set; }
		
		Callbacks.VInt onBurgerComplete;
		Callbacks.VInts onScoreSequenceComplete;
		ICommand aCommand;
		Coroutine pressingCoroutine;
		
		public void Initialize(PlayerProfile playerProfile, Callbacks.VInt onBurgerComplete, Callbacks.VInts onScoreSequenceComplete)
		{
			Initialize(playerProfile);
			handAnimator = GetComponentInChildren<PlayerHandAnimator>();
			handAnimator.Initialize(playerProfile);
			this.onBurgerComplete = onBurgerComplete;
			this.onScoreSequenceComplete = onScoreSequenceComplete;
			
			// The same instance is added in EnableInput and removed in DisableInput, so it must be
			// built once here and never replaced.
			aCommand = new ExecuteCommandPausable(new ExecuteCommand.DoOnInput(TryGetCard));
			WaterCurrent = waterInitial_c;
			initialPosition = transform.position;
			UpdateBurgerMeter(false);
			ResetIngredientsOutput();
			burgerFade = burgerContentsContainer.GetComponent<CanvasGroup>();
			movementComponent.Initialize(playerProfile);
			// A zero vector in the inspector means the target was not set, so a position is
			// derived from the first ingredient slot instead.
			if (cardLerpTarget == Vector3.zero)
			{
				cardLerpTarget = burgerIngredientOutputs[0].transform.position * 2f; // Just a guess, though this really should be set in the inspector anyway.
			}
		}
		
		protected override void EnableInput()
		{
			playerProfile.OnAButtonHit.Add(aCommand);
			movementComponent.EnableMovement();
			IsInputEnabled = true;
			cursorCanvasGroup.alpha = 1f;
		}
		
		public override void DisableInput()
		{
			playerProfile.OnAButtonHit.Remove(aCommand);
			movementComponent.DisableMovement();
			IsInputEnabled = false;
			cursorCanvasGroup.alpha = .65f;
		}

		public override void OnGameStart()
		{
			EnableInput();
			UpdateBurgerMeter(false);
			ResetIngredientsOutput();
			burgerFade.alpha = 1f;
		}

		public override void OnGameEnd()
		{
			// Stopping the press coroutine keeps its trailing EnableInput from turning input back
			// on after the game has ended.
			if (pressingCoroutine != null)
			{
				StopCoroutine(pressingCoroutine);
				pressingCoroutine = null;
				handAnimator.SetState(PlayerHandAnimator.AnimationState.Idle);
			}
			DisableInput();
		}

		public void HandleCollisionEnter(GameObject other, string args)
		{
			LootenannyAltCard card = other.gameObject.GetComponentInImmediateParent<LootenannyAltCard>();
			if (card != null)
			{
				// A bun can always be hovered, so a full burger of 7 ingredients can still be
				// finished. Other cards are ignored once 7 are held.
				if (card.IsBun || currentCards.Count < maxCardsPerBurger_c)
				{
					currentlyOverCard = card;
					handAnimator.SetState(PlayerHandAnimator.AnimationState.CanPoint);
				}
			}
		}

		public void HandleCollisionExit(GameObject other, string args)
		{
			LootenannyAltCard card = other.gameObject.GetComponentInImmediateParent<LootenannyAltCard>();
			if (card != null && currentlyOverCard == card)
			{
				currentlyOverCard = null;
				handAnimator.SetState(PlayerHandAnimator.AnimationState.Idle);
			}
		}

		void TryGetCard()
		{
			// HasBeenChosen and the disabled collider below keep one card from being picked twice
			// or hovered again.
			if (IsInputEnabled && currentlyOverCard != null && !currentlyOverCard.HasBeenChosen)
			{
				currentlyOverCard.GetComponentInChildren<Collider>().enabled = false;
				currentlyOverCard.OnSelected(cardLerpTarget);
				currentCards.Add(currentlyOverCard);
				UpdateBurgerMeter(currentlyOverCard.IsBun);
				if (!currentlyOverCard.IsBun)
				{
					pressingCoroutine = StartCoroutine(DoPressingAnimation());
					// The card was just added, so Count - 1 is its slot: the first ingredient goes
					// to output 0, the second to output 1, and so on. The slot's height is set to
					// half the texture height.
					var output = burgerIngredientOutputs[currentCards.Count - 1];
					output.enabled = true;
					var newTexture = ResourceLoader.Get<Texture2D>(currentlyOverCard.MyData.BackgroundResourcesPath + "_small");
					output.texture = newTexture;
					output.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, newTexture.height / 2f);
				}
				else
				{
					// The bun path locks input, shows both bun halves and stacks every output. The
					// round then ends after the press animation.
					StartCoroutine(DoBunSequence());
					burgerBunTopOutput.enabled = true;
					burgerBunBottomOutput.enabled = true;
					DoIngredientsAnimation();
				}
				currentlyOverCard = null;
				sfxCardSelect.Play(0f);
			}
		}

		IEnumerator DoPressingAnimation()
		{
			DisableInput();
			handAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
			yield return new WaitForSeconds(.7f);
			if (currentlyOverCard == null) // If there was a card, the player would instead be returning to this state with a sustained animation.
			{
				handAnimator.SetState(PlayerHandAnimator.AnimationState.Idle);
			}
			EnableInput();
		}

		IEnumerator DoBunSequence()
		{
			DisableInput();
			handAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
			yield return new WaitForSeconds(.7f);
			handAnimator.SetState(PlayerHandAnimator.AnimationState.Idle);
			EndRound();
		}

		public void EndRound()
		{
			OnGameEnd();
			// Reports which player finished. OnGameEnd has already disabled input, so no more
			// cards can be picked.
			onBurgerComplete(playerIndex);
		}

		void UpdateBurgerMeter(bool hasBun)
		{
			// The bun does not count toward the meter. For example, three ingredients plus a bun
			// give (4 - 1) / 7 + 0.01 ≈ 0.44.
			float percent = (currentCards.Count - (hasBun ? 1 : 0)) / (float)maxCardsPerBurger_c + .01f;
			burgerMeterFill.fillAmount = percent;
			// The warning shows only when seven ingredients are held and no bun has been picked
			// yet.
			burgerBunWarning.gameObject.SetActive(!hasBun && currentCards.Count >= maxCardsPerBurger_c);
			burgerBunFill.gameObject.SetActive(hasBun);
		}

		void ResetIngredientsOutput()
		{
			for (int i = 0; i < burgerIngredientOutputs.Length; i++)
			{
				burgerIngredientOutputs[i].enabled = false;
				burgerIngredientOutputs[i].rectTransform.anchoredPosition = Vector2.zero;
			}
			burgerBunTopOutput.enabled = false;
			burgerBunTopOutput.rectTransform.anchoredPosition = Vector2.zero;
			burgerBunBottomOutput.enabled = false;
			burgerBunBottomOutput.rectTransform.anchoredPosition = Vector2.zero;
		}

		void DoIngredientsAnimation()
		{
			float mostRecentHeight = 0f;
			// Index -1 is the bottom bun, and the last index is the top bun, because the bun card
			// is always added last. Every index in between is an ingredient slot.
			for (int cardIndex = -1; cardIndex < currentCards.Count; cardIndex++)
			{
				RectTransform r = cardIndex == -1 ? burgerBunBottomOutput.rectTransform :
					cardIndex == currentCards.Count - 1 ? burgerBunTopOutput.rectTransform :
					burgerIngredientOutputs[cardIndex].rectTransform;
				// mostRecentHeight is measured from the container's bottom. Subtracting the
				// anchor's height within the container turns it into an anchored position for this
				// piece.
				float topOfLastIngredient = mostRecentHeight - r.anchorMin.y * burgerContentsContainer.rect.height;
				float additionalOffset = (cardIndex == -1 || cardIndex == currentCards.Count - 1) ? 0 : currentCards[cardIndex].MyData.DisplayOffset;
				// Each piece swoops to its target over half a second. The splat sound is started
				// only if it is not already playing, so the pieces landing together play it once.
				StartCoroutine(Coroutines.LerpUIPosition(r, new Vector2(0f, topOfLastIngredient + additionalOffset), true, true, .5f, CoroutineLerps.SwoopIn2D, () =>
				{
					sfxBunSplat.PlayIfNotAlready();
				}));
				// Stacks the next piece on top of this piece's height plus any ingredient display
				// offset.
				mostRecentHeight += r.rect.height + additionalOffset;
			}
		}

		public void DoScoringSequence(int firstPlayerToFinish)
		{
			myScoreRunner.DoScoringSequence(currentCards, firstPlayerToFinish);
			// Waits one second, then moves the player back to where it stood at Initialize over
			// two seconds.
			this.StartCoroutineSequence(Coroutines.DoIn(1f, null),
				Coroutines.LerpPosition(transform, initialPosition, true, 2f, false, CoroutineLerps.SmoothStep));
		}

		public void EndScoringSequence(int finalScore)
		{
			currentCards.Clear();
			// Negative final scores are reported as 0. The cards are cleared first, so the meter
			// update below shows an empty burger.
			onScoreSequenceComplete(playerIndex, Mathf.Max(0, finalScore));
			UpdateBurgerMeter(false);
			StartCoroutine(Coroutines.LerpCanvasAlpha(burgerFade, 0f, true, .4f));
		}

		/// <summary>
		/// Fills the burger with starter cards for the intro without selecting them or touching
		/// their colliders. The cards use the same output slots as picked ingredients, so starter
		/// cards and later picks together must fit in burgerIngredientOutputs.
		/// </summary>
		public void PrepForIntro(params LootenannyAltCard[] starterCards)
		{
			for (int i = 0; i < starterCards.Length; i++)
			{
				currentCards.Add(starterCards[i]);
				UpdateBurgerMeter(false);
				var output = burgerIngredientOutputs[currentCards.Count - 1];
				output.enabled = true;
				var newTexture = ResourceLoader.Get<Texture2D>(starterCards[i].MyData.BackgroundResourcesPath + "_small");
				output.texture = newTexture;
				output.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, newTexture.height / 2f);
			}
		}

		public void OnIntroStart()
		{
			// Only enables input. Burger display resets happen in OnGameStart.
			EnableInput();
		}
	}
}
