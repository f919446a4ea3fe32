using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace minigame.Smartography
{
    using input;
    using input.ai;
    using player;
    using ui;
    using static ui.TextPopOutThenFade;
    using shared;
    using core;
#if UNITY_EDITOR
    using core.Unity;
#endif
    using audio;
    using shared.initialize;
    using Callbacks = core.Callbacks;
    using Random = core.Random;

    public class SmartographyController : MinigameController
    {
        #region Public Memebers

        // Constants:
        protected const int numPointsPerCorrect_c = 5;

        #region InEditor Settings

        [SerializeField, Tooltip("Should be in player order.")]
        private List<Transform> playerSpawnPositions;

        [SerializeField, Tooltip("Also should be in player order.")]
        private List<BoxedValueDisplayer_Double> playerScoreOutputs;

        [SerializeField]
        protected SmartographyMap map;

        [SerializeField]
        private RawImage targetRegionOutput;

        [SerializeField]
        protected Text timerDisplay;

        #endregion

        #endregion


        #region Protected Members

        // General, main variables:
        protected List<SmartographyPlayer> players = new List<SmartographyPlayer>();
        protected TimerDisplay timer;
        protected bool isRoundEnding;

        // Ai:
        private List<PlayerProfile> aiPlayers = new List<PlayerProfile>();

        // Scorer:
        protected Scorer scorer = new Scorer();

        // Target variables:
        protected List<GameObject> activeTargetRegionObjects = new List<GameObject>();

        // Misc.:
        [SerializeField]
        private RectTransform staticDisplay;
        [SerializeField]
        private AudioPlayer sfxStatic, sfxStaticEnd, sfxIntro;

        [SerializeField, Tooltip("Container for everything for the intro sequence. Disabled during gameplay.")]
        private GameObject introContainer;
        [SerializeField, Tooltip("Manipulated during the intro sequence: Should start in Perspective, & parent can be scaled but keep Z-scale as it should be.")]
        private Camera mainCamera;
        [SerializeField, Tooltip("Used in the intro sequence to do fades.")]
        private Image screenFadeCover;
        [SerializeField, Tooltip("This prevents players from getting under the UI.")]
        private Collider avoidUIBounds;

        // Properties:
        protected virtual float timerDuration
        {
            get { return 120f; }
        }

        protected override bool shouldPauseScreenObscureGame
        {
            get { return true; }
        }

        #endregion


        #region Protected Methods

        protected virtual void DoShowInstructions()
        {
            ShowInstructions("Smartography", "Smartography_name",
                MinigameInstructionDisplayer.GifDisplayType.Single, false,
                "Smartography_instructions1",
                "Smartography_instructions1",
                () =>
                {
                    new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(),
                        "Ready...", 30,
                        "GO!", 42, false);
                });
        }

        protected virtual string PlayerPrefabPath
        {
            get { return "Minigame/Smartography/Player"; }
        }

        protected virtual Transform GetActualTarget()
        {
            return activeTargetRegionObjects[0].transform;
        }

        protected virtual RectTransform[] GetStaticObjects()
        {
            return new RectTransform[] { staticDisplay };
        }

        protected virtual RawImage[] GetOutputTextures()
        {
            return new RawImage[] { targetRegionOutput };
        }

        protected virtual void FinishAdvanceRound()
        {
            timer.Resume();
        }

        protected virtual void OnTimerExpire()
        {
            FinishMinigame();
        }

        protected virtual Callbacks.URetT<SmartographyAI.Data, PlayerProfile.PlayerType> ChooseAiBehavior()
        {
            return null;
        }

        protected virtual void OnGameEnd()
        {
            if(hasGameStarted)
            {
                //Display the extra tutorial display for a short bit.
                GameObject g = ResourceLoader.Instantiate("Minigame/Smartography/RightDisplay");
                g.transform.position = activeTargetRegionObjects[0].transform.position;
            }
        }

        #endregion


        #region Private Methods

        // Derived overrides:
        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {
            base.Initialize(currentPlayers);

            for (int i = 0; i < currentPlayers.Count; i++)
            {
                GameObject go = ResourceLoader.Instantiate(PlayerPrefabPath, false, transform, playerSpawnPositions[i].position);
                var player = go.GetComponentOrThrow<SmartographyPlayer>();
                player.Initialize(currentPlayers[i], ReportPlayerScored, ReportPlayerDamage);

                players.Add(player);
                player.gameObject.SetActive(false);

                //Scorer display.
                //Scorer.
                var score = scorer.CreateScoreFor(currentPlayers[i].PlayerIndex, 0);

                //Display.
                playerScoreOutputs[i].SetDisplayedObject(score);
                playerScoreOutputs[i].GetComponent<Text>().color = currentPlayers[i].GetPrimaryColorLighter();
                playerScoreOutputs[i].gameObject.SetActive(false);
            }

            //Call these after player initialization OR Random class is not yet synced across clients. (Online uses seed.)
            map.GetTargetRegionDimForCount = (int n) => n < 2 ? 160 : n < 9 ? 128 : n < 16 ? 96 : 64;
            map.StartSelectingMapRegions();
            SmartographyAI.SetAvoidBounds(avoidUIBounds.bounds);

            RawImage[] outputTexs = GetOutputTextures();
            for (int i = 0; i < outputTexs.Length; i++)
                outputTexs[i].transform.parent.gameObject.SetActive(false);

            //Initalize the intro elements:
            IInitializeWithPlayerProfile[] inits = introContainer.GetComponentsInChildren<IInitializeWithPlayerProfile>();
            for (int i = 0; i < inits.Length; i++)
                inits[i].Initialize(currentPlayers[i]);

            //Some additional prep:
            Animator[] counts = introContainer.GetComponentsInChildren<Animator>();
            for (int i = 0; i < counts.Length; i++)
            {
                counts[i].SetTrigger("HalvesCount_Enter");
                counts[i].GetComponent<PlayerFaceAnimator>().Initialize();
            }


            DoIntro();
            autolog = new common.AutoLog("Smartography");
        }

        protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
        {
            foreach (var profile in playerProfiles)
            {
                if (profile.inputSourceType != PlayerProfile.PlayerType.Human)
                {
                    aiPlayers.Add(profile);
                    profile.SetInputSource(new InputSourceRandom(), profile.inputSourceType);
                }
            }
        }

        #region AI

        protected override void ChangeAIInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
        {
            //Quick declaration for the profiles that changed.
            for(int i = 0; i < updatedPlayers.Length; i++)
            {
                if(updatedPlayers[i].inputSourceType != PlayerProfile.PlayerType.Human &&
                    !aiPlayers.Contains(updatedPlayers[i]))
                {
                    //Was a secret human, but now a secret ai.
                    aiPlayers.Add(updatedPlayers[i]);
                }
                else if(updatedPlayers[i].inputSourceType == PlayerProfile.PlayerType.Human &&
                    aiPlayers.Contains(updatedPlayers[i]))
                {
                    //Was a secret ai, but now a secret human.
                    aiPlayers.Remove(updatedPlayers[i]);
                }
            }

            //Refresh the inputsources.
            if (timer != null && timer.IsRunning)
                SetAiInputSourcesOnRoundStart();
        }

        private void SetAiInputSourcesOnRoundStart()
        {
            for (int i = 0; i < aiPlayers.Count; i++)
            {
                State[] states = SmartographyAI.GetStates(aiPlayers[i].inputSourceType,
                    players[aiPlayers[i].PlayerIndex].transform, GetActualTarget(), -map.mapBounds.extents,
                    map.mapBounds.extents, ChooseAiBehavior());
                StateMachine sm = new StateMachine(states, aiPlayers[i], aiPlayers[i].inputSourceType);
                sm.OnMinigameStart();
                aiPlayers[i].SetInputSource(sm, aiPlayers[i].inputSourceType);
            }
        }

        #endregion


        protected override void DoIntro()
        {
            StartCoroutine(RunIntro());
        }

        private IEnumerator RunIntro()
        {
            sfxIntro.Play(0f);
            yield return new WaitForSeconds(0.3f);
            yield return Coroutines.LerpArbitrary((float f) => screenFadeCover.color = new Color(0f, 0f, 0f, f), 1f, 0f, true, 0.7f);

            yield return new WaitForSeconds(2.2f);

            yield return Coroutines.LerpArbitrary((float f) => screenFadeCover.color = new Color(1f, 1f, 1f, f), 0f, 1f, true, 0.7f);

            yield return new WaitForSeconds(0.5f);

            mainCamera.orthographic = true;
            mainCamera.transform.position = mainCamera.transform.position.MultiplyBy(1f, 0f, 1f);
            introContainer.SetActive(false);
            for (int i = 0; i < players.Count; i++)
                players[i].gameObject.SetActive(true);

            RawImage[] outputTexs = GetOutputTextures();
            for (int i = 0; i < outputTexs.Length; i++)
                outputTexs[i].transform.parent.gameObject.SetActive(true);

            yield return Coroutines.LerpArbitrary((float f) => screenFadeCover.color = new Color(1f, 1f, 1f, f), 1f, 0f, true, 0.7f);

            //Instructions.
            DoShowInstructions();
        }

        protected override void StartMinigame()
        {
            base.StartMinigame();

            for (int i = 0; i < players.Count; i++)
                players[i].OnGameStart();

            //Timer.
            timer = TimerDisplay.AddTo(timerDisplay, timerDuration, true, TimerDisplay.NoDecimal_TwoDigits_Ceil, OnTimerExpire);
            timer.Stop();

            //Set Start.
            SetStatic(true);

            StartCoroutine(Coroutines.DoIn(0.6f, () =>
            {
                SetStatic(false);
            }));
        }

        protected void SetStatic(bool isDisplayed)
        {
            RectTransform[] objs = GetStaticObjects();
            for(int i = 0; i < objs.Length; i++)
                    objs[i].gameObject.SetActive(isDisplayed);
            if (isDisplayed)
                sfxStatic.Play();
            else
            {
                sfxStatic.Stop(true, 0.4f);
                sfxStaticEnd.Play();
                AdvanceRound();
            }
        }

        private void AdvanceRound()
        {
            //Destroy any previous targets.
            for (int i = 0; i < activeTargetRegionObjects.Count; i++)
                Destroy(activeTargetRegionObjects[i].gameObject);
            activeTargetRegionObjects.Clear();

            //Use any pending targets.
            RawImage[] outputTexs = GetOutputTextures();
            List<Texture2D> regions;
            map.CreateNewTargets(outputTexs.Length, out regions, out activeTargetRegionObjects);
            for(int i = 0; i < outputTexs.Length; i++)
            {
                if (outputTexs[i].texture != null)
                    Destroy(outputTexs[i].texture);
                outputTexs[i].texture = regions[i];
            }

            //Refresh players.
            for(int i = 0; i < players.Count; i++)
                players[i].OnRoundStart();

            //Refresh ai.
            SetAiInputSourcesOnRoundStart();

            //Anything else that should be done at the end.
            FinishAdvanceRound();

            //Receive more input
            isRoundEnding = false;
        }

        protected virtual void ReportPlayerScored(int playerIndex, int regionIndex)
        {
            //Score update.
            Box<double> score = scorer.GetScore(playerIndex);
            score.Value += numPointsPerCorrect_c;

            //Indicate gain.
            Factory.Create(transform, players[playerIndex].transform.position + 
                Vector3.forward * -0.01f,
                Vector3.up * 1, 3, "+" + numPointsPerCorrect_c,
                new Factory.ColorText(players[playerIndex].PlayerProfile.GetPrimaryColorLighter()),
                new Factory.ApplyDrag(1), new Factory.SetLayerDefaultPlusOne(12));

            //Alert other players.
            for(int i = 0; i < players.Count; i++)
                players[i].OnRoundEnd(i == playerIndex);

            //Start round end transition.
            if(!isRoundEnding)
            {
                //This cast shouldn't do anything, but just to be safe.
                ((MonoBehaviour)this).StartCoroutineSequence(
                    Coroutines.DoIn(3.3f, () => SetStatic(true)),
                    Coroutines.DoIn(0.6f, () => SetStatic(false)));

                timer.Stop();

                isRoundEnding = true;
            }
        }

        protected virtual void ReportPlayerDamage(int playerIndex, int regionIndex)
        {
            //Score update.
            Box<double> score = scorer.GetScore(playerIndex);
            score.Value = System.Math.Max(0, score.Value - 1);

            //Indicate loss.
            Factory.Create(transform, players[playerIndex].transform.position +
                Vector3.forward * -0.01f, Vector3.up, 1.6f, "-1",
                new Factory.ColorText(players[playerIndex].PlayerProfile.GetPrimaryColorLighter()),
                new Factory.ApplyDrag(1), new Factory.SetLayerDefaultPlusOne(12));
        }

        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].OnGameEnd();
                playerScoreOutputs[i].gameObject.SetActive(true);
            }

            OnGameEnd();
            map.StopSelectingMapRegions();
        }

        protected override void DetermineRankings()
        {
            DeclareWinners(scorer.GetRankings());
            autolog.LogScorerScores(scorer);
        }

        protected override void OnPlayerWin(int playerIndex)
        {
            players[playerIndex].OnGameWin(false);
        }

        protected override void OnPlayerLose(int playerIndex)
        {

        }

        #endregion
    }
}
