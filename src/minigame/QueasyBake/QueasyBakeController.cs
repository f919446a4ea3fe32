#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE
#define IN_GAME
#endif

using UnityEngine;
using UnityEngine.UI;
using minigame;
using System.Collections.Generic;
using minigame.common;
using player;
using System.Collections;
using audio;
using ui;
using shared;
using shared.move;

namespace minigame.QueasyBake
{
	public class QueasyBakeController : MinigameController
	{
		/*******************/
		/* Serialized vars */
		/*******************/
		[SerializeField] RectTransform targetVisualContainer;
		[SerializeField] RawImage targetVisual;
		[SerializeField] Text timerText;
		[SerializeField, Tooltip("Should be in player order.")] List<Text> scoreOutputs;
		[SerializeField, Tooltip("Played in whole for the score breakdowns.")] AudioPlayer sfxScoreBreakdown;
		[SerializeField, Tooltip("Played in whole for the score breakdowns.")] AudioPlayer sfxScoreDrumroll;

		[SerializeField, Tooltip("The cakes available to choose from. Each should have all serialized members properly set up so that Initialize is all that needs to occur.")] QueasyBakeCake[] possibleCakes;
		int selectedCakeIndex;

		List<Vector3> candlePositions;
		[SerializeField] Material[] possibleCandleMats;

		[SerializeField, Tooltip("Shared texture for the irons that will indicate heating up.")] Material ironMaterial;
		Material ironMatCloned;
		[SerializeField] Color32 ironColor_grey, ironColor_hot, ironColor_warm;

		[SerializeField] AddGameObjectForPlayerIndex[] introPlayers;
		[SerializeField] Transform introCakePosition;
		[SerializeField] Camera introCamera, mainCamera;
		[SerializeField] AudioPlayer sfxIntroShrink;
		[SerializeField] AudioPlayer sfxDisplayTarget;
		[SerializeField] UnityEngine.UI.Image screenFadeCover;

		/******************/
		/* Private fields */
		/******************/
		const float minigameDuration_c = 60f;

		List<QueasyBakePlayer> players = new List<QueasyBakePlayer>();
		List<QueasyBakeAI> aiPlayers = new List<QueasyBakeAI>();
		List<QueasyBakeCake> playerCakes = new List<QueasyBakeCake>();

		/***************/
		/* Public methods */
		/******************/
		public QueasyBakeController() {}

		/******************/
		/* Private methods */
		/******************/
		protected override void Initialize(IList<PlayerProfile> currentPlayers)
		{
			base.Initialize(currentPlayers);

			selectedCakeIndex = core.Random.Range(0, possibleCakes.Length);
			ChooseCandlePositions(selectedCakeIndex);

			ironMatCloned = Object.Instantiate(ironMaterial);
			ironMatCloned.mainTexture = ironMaterial.mainTexture.GetRecoloredSections(ironColor_grey, ironColor_grey, ironColor_grey);

			for (int i = 0; i < currentPlayers.Count; i++)
			{
				GameObject player = ResourceLoader.Instantiate("Minigame/QueasyBake/Player", i < currentPlayers.Count - 1, transform);
				player.transform.position = player.transform.position.AddTo(i % 2 == 1 ? 70f : -70f, 0f, i / 2 == 1 ? -20f : 20f);
				Camera playerCam = player.GetComponentInChildrenOrThrow<Camera>();
				playerCam.rect = new Rect(i % 2 == 0 ? 0f : 0.5f, i < 2 ? 0.5f : 0f, 0.5f, 0.5f);

				GameObject cake = ResourceLoader.Clone(possibleCakes[selectedCakeIndex].gameObject, player.transform);
				QueasyBakeCake cakeScript = cake.GetComponentOrThrow<QueasyBakeCake>();

				QueasyBakeBurner burnerScript = player.GetComponentInChildrenOrThrow<QueasyBakeBurner>();

				QueasyBakePlayer playerScript = player.GetComponentOrThrow<QueasyBakePlayer>();

				cakeScript.Initialize(burnerScript, candlePositions, playerScript.MyCanvas.GetComponentInChildren<VerticalLayoutGroup>().transform, possibleCandleMats);
				playerScript.Initialize(currentPlayers[i], cakeScript, ironMatCloned);
				burnerScript.transform.localPosition = cakeScript.PlayerSpawnPos;

				players.Add(playerScript);
				playerCakes.Add(cakeScript);
			}

			targetVisual.texture = ResourceLoader.Get<Texture>("Minigame/QueasyBake/" + possibleCakes[selectedCakeIndex].CakeResourceName + "/colorTarget");

			ToggleTimerDisplay(false);

			DoIntro();

			autolog = new AutoLog("Queasy Bake");
		}


		void ChooseCandlePositions(int selectedCakeIndex)
		{
			if (candlePositions != null)
				return;

			candlePositions = new List<Vector3>();

			int numCandlesPerPlayer = core.Random.Range(8, 13) / 2;

			QueasyBakeCake cake = possibleCakes[selectedCakeIndex];
			GameObject cakeObj = cake.CakeObject;
			float surfaceVertInset = 3.1f;

			List<Vector2> randomPoints = BSPGenerator.GetRandomPoints(numCandlesPerPlayer * 2, new Vector2(0.2f, 0.2f), new Vector2(-cakeObj.transform.localScale.x, -cakeObj.transform.localScale.z), new Vector2(cakeObj.transform.localScale.x, cakeObj.transform.localScale.z));
			randomPoints.Shuffle();

			int num = 0;
			for (int i = 0; i < randomPoints.Count; i++)
			{
				Vector3 curPos = new Vector3(randomPoints[i].x, surfaceVertInset, randomPoints[i].y);

				if (QueasyBakeCake.IsCandlePositionValid(cake, curPos))
				{
					candlePositions.Add(curPos);

					num++;
					if (num >= numCandlesPerPlayer)
						break;
				}
			}

			if (num < numCandlesPerPlayer)
			{
				candlePositions.Clear();
				candlePositions = null;

				ChooseCandlePositions(selectedCakeIndex);
			}
		}

		protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
		{
			foreach (PlayerProfile profile in playerProfiles)
			{
				if (profile.inputSourceType != PlayerProfile.PlayerType.Human)
				{
					QueasyBakeAI ai = new QueasyBakeAI(profile, players[profile.PlayerIndex], playerCakes[profile.PlayerIndex]);
					aiPlayers.Add(ai);

					input.ai.OrderedStateful inputSource = new input.ai.OrderedStateful(profile, profile.inputSourceType, ai.GetHeuristics());

					profile.SetInputSource(inputSource, profile.inputSourceType);
					minigameStateWanters.Add(inputSource);
				}
			}
		}

		protected override void ChangeAIInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
		{
			base.ChangeAIInputSourcesMidGame(updatedPlayers);

			for (int i = 0; i < updatedPlayers.Length; i++)
			{
				if (updatedPlayers[i].inputSourceType != PlayerProfile.PlayerType.AI_Hard)
				{
					QueasyBakePlayer player = players[updatedPlayers[i].PlayerIndex];

					player.GetComponentInChildren<Rigidbody>().drag = 1f;
					player.GetComponentInChildren<Movement2D>().TimeToMaxSpeed = 0.2f;
				}
			}
		}


#region - Intro -- Handled differently because of needing intro-specific cam, player colors, and cake

		protected override void DoIntro()
		{
			targetVisual.texture = ResourceLoader.Get<Texture>("Minigame/QueasyBake/" + possibleCakes[selectedCakeIndex].CakeResourceName + "/colorTarget");

			ResourceLoader.Instantiate("Minigame/QueasyBake/" + possibleCakes[selectedCakeIndex].CakeResourceName + "/IntroCake", false, introCakePosition);

			SetCameras(true);

			this.StartCoroutineSequence(Coroutines.DoIn(0.01f, delegate {}), RunIntro());
		}


		void SetCameras(bool isIntro)
		{
			mainCamera.enabled = !isIntro;
			introCamera.enabled = isIntro;

			for (int i = 0; i < players.Count; i++)
				players[i].GetComponentInChildren<Camera>().enabled = !isIntro;
		}

		IEnumerator RunIntro()
		{
			List<Animator> animators = new List<Animator>();
			for (int i = 0; i < introPlayers.Length; i++)
				animators.Add(introPlayers[i].GetComponentInChildren<Animator>());

			StartCoroutine(Coroutines.LerpArbitrary<float>(delegate(float lerpVal) { screenFadeCover.color = new Color(0f, 0f, 0f, lerpVal); }, 1f, 0f, true, 0.7f, CoroutineLerps.Linear));

			sfxIntroShrink.Play();

			yield return new WaitForSeconds(2.0f);

			for (int i = 0; i < introPlayers.Length; i++)
			{
				animators[i].SetTrigger("Intro");
				animators[i].SetTrigger("QueasyBake");
			}

			this.StartCoroutineSequence(
				Coroutines.DoIn(1.2f, delegate {}),
				Coroutines.LerpArbitrary<float>(delegate(float lerpVal) { screenFadeCover.color = new Color(1f, 1f, 1f, lerpVal); }, 0f, 1f, true, 0.7f, CoroutineLerps.Linear, delegate { SetCameras(false); }),
				Coroutines.DoIn(0.6f, delegate {}),
				Coroutines.LerpArbitrary<float>(delegate(float lerpVal) { screenFadeCover.color = new Color(1f, 1f, 1f, lerpVal); }, 1f, 0f, true, 0.7f, CoroutineLerps.Linear, delegate {
					ShowInstructions("QueasyBake", "QueasyBake_name", MinigameInstructionDisplayer.GifDisplayType.Double, true, "QueasyBake_instructions1", "QueasyBake_instructions2", ShowTargetColor);
					readyGoAudioPlayer.Stop(true, 0.4f);
				})
			);
		}
#endregion

		void ShowTargetColor()
		{
			pauseHandler.SuspendPause(true);

			sfxDisplayTarget.Play();

			ScaleUpAndDown.AddTo(gameObject, targetVisualContainer, 3.0f, delegate {
				new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>());

				StartCoroutine(ChangeIronHeat(true));
				readyGoAudioPlayer.Play();
			});
		}

		IEnumerator ChangeIronHeat(bool isHeating)
		{
			float t = isHeating ? 0 : 1;
			float timeToTake = 1.4f;
			while (true)
			{
				t += (isHeating ? 1 : -1) * (time.Time.deltaTime / timeToTake);
				ironMatCloned.mainTexture = ironMaterial.mainTexture.GetRecoloredSections(Color32.Lerp(ironColor_grey, ironColor_hot, t), Color32.Lerp(ironColor_grey, ironColor_warm, t), ironColor_grey);

				yield return null;

				if ((isHeating && t > 1f) || (!isHeating && t < 0f))
					break;
			}

			ironMatCloned.mainTexture = ironMaterial.mainTexture.GetRecoloredSections(isHeating ? ironColor_hot : ironColor_grey, isHeating ? ironColor_warm : ironColor_grey, ironColor_grey);
		}

		protected override void StartMinigame()
		{
			base.StartMinigame();

			for (int i = 0; i < players.Count; i++)
				players[i].OnGameStart();

			TimerDisplay.AddTo(timerText, minigameDuration_c, true, TimerDisplay.NoDecimal_TwoDigits_Ceil, FinishMinigame);

			ToggleTimerDisplay(true);

			pauseHandler.SuspendPause(false);

			for (int i = 0; i < aiPlayers.Count; i++)
			{
				QueasyBakeAI ai = aiPlayers[i];
				StartCoroutine(Coroutines.DoIn(50f, ai.SignalTimeIsShort));
			}
		}

		protected override void AlertPlayersOfMinigameEnd()
		{
			ToggleTimerDisplay(false);

			for (int i = 0; i < players.Count; i++)
				players[i].OnGameEnd();

			for (int i = 0; i < aiPlayers.Count; i++)
				aiPlayers[i].Dispose();

			StartCoroutine(ChangeIronHeat(false));
		}

		protected override void DetermineRankings()
		{
			StartCoroutine(CountUpScores());
		}

		IEnumerator CountUpScores()
		{
			sfxScoreBreakdown.Play();

			for (int i = 1; i < players.Count; i++)
				StartCoroutine(players[i].ShowCakeScoreBreakdown());

			yield return players[0].ShowCakeScoreBreakdown();

			List<double> scores = new List<double>();
			for (int i = 0; i < players.Count; i++)
				scores.Add(players[i].GetScore());

			for (int i = 0; i < scoreOutputs.Count; i++)
				ScaleUpAndDown.AddTo(gameObject, scoreOutputs[i].gameObject.GetComponentOrThrow<RectTransform>(), 1000f, delegate { });

			yield return new WaitForSeconds(1.1f);

			core.Box<int> remainingCountdowns = new core.Box<int>(scores.Count);
			for (int i = 0; i < scores.Count; i++)
				StartCoroutine(AnimateIndividualScore(scoreOutputs[i], (int)scores[i], remainingCountdowns));

			sfxScoreDrumroll.Play();

			while (remainingCountdowns.Value > 0)
				yield return null;

			sfxScoreDrumroll.Stop(false, 0.4f);

			yield return new WaitForSeconds(0.8f);
			DeclareWinners(Scorer.GetRankings(new List<double>(scores)));
			autolog.LogScorerScores(scores);
		}

		IEnumerator AnimateIndividualScore(Text scoreOutput, int scoreToEndAt, core.Box<int> decrementOnFinish)
		{
			scoreOutput.text = "00";
			yield return null;

			float t = 0f;
			int scoreToDisplay = 0;
			while (scoreToDisplay < scoreToEndAt)
			{
				t += time.Time.deltaTime;
				scoreToDisplay = (int)(t * 100f);
				scoreOutput.text = scoreToDisplay.ToString("00");

				yield return null;
			}

			scoreOutput.text = scoreToEndAt.ToString("00");

			decrementOnFinish.Value--;
		}

		protected override void OnPlayerWin(int playerIndex)
		{
			players[playerIndex].OnGameWin(false);
		}

		protected override void OnPlayerLose(int playerIndex)
		{}

		void ToggleTimerDisplay(bool shouldDisplay)
		{
			timerText.transform.parent.parent.gameObject.SetActive(shouldDisplay);
		}
	}
}
