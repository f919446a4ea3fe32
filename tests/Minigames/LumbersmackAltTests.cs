/*
 * Tests the Lumbersmack_alt minigame by building its scene in code and timing each player's press
 * against the round's target. Build wires up the controller's displays, the sky, the round results
 * panel and the intro, and RegisterPrefabs registers the player prefab the scene loads. PressLate
 * returns a per-frame action that holds each player's A key down once the round's count passes its
 * target by a set lateness. The tests pass that action to RunUntilRanked, then compare the
 * rankings and the scores.
 */
using System.Collections.Generic;
using minigame;
using minigame.Lumbersmack;
using player;
using shared;
using shared.initialize;
using shared.move;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    public class LumbersmackAltTests : BoardMinigameScene
    {
        const string ScenePath = "Scenes/Minigame/Lumbersmack_alt";

        LumbersmackAltController controller;

        /// <summary>
        /// The scene: the controller with its score displays, round and timer texts, the round
        /// results panel, the skybox and the intro (a log on a constant velocity, a camera); the
        /// prefab it loads: a player with its character.
        /// </summary>
        void Build()
        {
            controller = BuildController<LumbersmackAltController>("Lumbersmack_alt");
            Transform root = controller.transform;
            Set(controller, "scoreDisplayers", new List<ui.BoxedValueDisplayer_Double>(ScoreDisplays(root, 4)));
            Set(controller, "roundDisplay", Child<Text>(root, "Round"));
            Set(controller, "timerDisplay", Child<Text>(root, "Timer"));
            Set(controller, "timerDisplayCanvasGroup", Child<CanvasGroup>(root, "TimerGroup"));
            Set(controller, "distanceBetweenPlayers", new Vector3(3, 0, 0));
            GameObject sky = Child(root, "Sky");
            Rigidbody skyBody = sky.AddComponent<Rigidbody>();
            skyBody.useGravity = false;
            ApplyVelocityOnStart skyMovement = sky.AddComponent<ApplyVelocityOnStart>();
            Set(skyMovement, "myRigidbody", skyBody);
            Set(controller, "skyboxMovement", skyMovement);

            GameObject results = Child(root, "Results");
            LumbersmackAltResults resultsPanel = results.AddComponent<LumbersmackAltResults>();
            Set(resultsPanel, "myCanvasGroup", results.AddComponent<CanvasGroup>());
            // Four time texts and four log containers, one for each player index.
            Text[] times = new Text[4];
            Transform[] logs = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                times[i] = Child<Text>(results.transform, "Time" + i);
                logs[i] = Child(results.transform, "Logs" + i).transform;
            }
            Set(resultsPanel, "playerTimeOutputs", times);
            Set(resultsPanel, "logContainers", logs);
            Set(controller, "roundEndContainer", resultsPanel);

            GameObject intro = Child(root, "Intro");
            GameObject introLog = Child(intro.transform, "Log");
            Rigidbody logBody = introLog.AddComponent<Rigidbody>();
            logBody.useGravity = false;
            SetConstantVelocity logMovement = introLog.AddComponent<SetConstantVelocity>();
            Set(logMovement, "myRigidbody", logBody);
            Set(controller, "introLog", logMovement);
            Set(controller, "sfxIntroCameraOut", Child<audio.AudioPlayer>(intro.transform, "Sfx"));
            Set(controller, "introCamera", Child<Camera>(intro.transform, "Camera"));
            Set(controller, "introContainer", intro);
        }

        static void RegisterPrefabs()
        {
            RegisterInstructionVideos("Lumbersmack_alt");
            GameObject player = Host.NewPrefab("Minigame/Lumbersmack_alt/Player");
            LumbersmackAltPlayer lumberjack = player.AddComponent<LumbersmackAltPlayer>();
            Set(lumberjack, "sfxCharacterVoice", Child<audio.AudioPlayer>(player.transform, "Voice"));
            Character(player.transform).gameObject.AddComponent<shared.integrationTest.InitializeWithPlayerProfileNoOp>();
        }

        /// <summary>
        /// Each frame of a round's count, player i presses A once the count reaches the round's
        /// target plus lateness[i] seconds.
        /// </summary>
        System.Action PressLate(params float[] lateness)
        {
            // Each call reads the controller's counting flag, target and current time, then sets
            // every player's A key: held down while counting once the time reaches target plus
            // that player's lateness, and released otherwise. With a target of 5 s and a lateness
            // of 0.3, the key goes down on the first frame whose count is at least 5.3 s; lateness
            // needs at least four entries.
            return () =>
            {
                for (int i = 0; i < 4; i++)
                {
                    bool isCounting = Get<bool>(controller, "isCounting");
                    float target = Get<float>(controller, "currRoundTarget");
                    float time = Get<float>(controller, "currRoundTime");
                    Host.SetKey(AKeys[i], isCounting && time >= target + lateness[i]);
                }
            };
        }

        double Score(int playerIndex)
        {
            return Get<Scorer>(controller, "scorer").GetScore(playerIndex).Value;
        }

        [Fact]
        public void TheSmackNearestTheTargetTimeWinsEachRound()
        {
            CreateBoardGame(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            RegisterPrefabs();
            EnterScene(ScenePath, Build);

            ReadyAllPlayers(15f, 4f);
            // Player 1 presses on time, player 3 is 0.15 s late, player 0 is 0.3 s late and player
            // 2 is 0.6 s late, which gives the rankings 3, 1, 4, 2 by player index.
            List<int> rankings = RunUntilRanked(120f, PressLate(0.3f, 0f, 0.6f, 0.15f));

            Assert.Equal(new[] { 3, 1, 4, 2 }, rankings);
            // Pressing 0.6 s late scores nothing, and the smaller delays score less the later they
            // are.
            Assert.Equal(0, Score(2));
            Assert.True(Score(1) > Score(3) && Score(3) > Score(0) && Score(0) > 0);
        }
    
        [Fact]
        public void AComputerPlayerSmacksNearTheTargetAndTheGameEnds()
        {
            CreateBoardGame(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Medium);
            RegisterPrefabs();
            EnterScene(ScenePath, Build);

            ReadyAllPlayers(15f, 4f);
            // Player 3 is a computer player here; its lateness entry still sets its A key on each
            // frame, and the test checks only that it scored.
            RunUntilRanked(120f, PressLate(0.3f, 0f, 0.6f, 0f));

            Assert.True(Score(3) > 0, "the computer player never smacked near the target");
        }

        [Fact]
        public void EqualTimesTieAndHalfASecondOffScoresNothing()
        {
            CreateBoardGame(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            RegisterPrefabs();
            EnterScene(ScenePath, Build);

            ReadyAllPlayers(15f, 4f);
            // Players 1 and 3 press on time, player 0 is 0.6 s late and player 2 is 1.5 s late.
            List<int> rankings = RunUntilRanked(120f, PressLate(0.6f, 0f, 1.5f, 0f));

            // The two on-time players tie at rank 1 with equal scores; both late players score 0
            // and tie at rank 3, after the two places above them.
            Assert.Equal(new[] { 3, 1, 3, 1 }, rankings);
            Assert.Equal(Score(1), Score(3));
            Assert.Equal(0, Score(0));
            Assert.Equal(0, Score(2));
        }
    }
}
