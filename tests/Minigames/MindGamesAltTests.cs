/*
 * Tests the alternate MindGames minigame, in which each round players press one of three plates
 * with Left, Right or Up. Enter creates a board game and registers the player, body, cupcake, icon
 * and popup prefabs. It then enters the scene with a builder that wires the controller's private
 * fields, and returns that controller. Play advances one frame at a time: each frame it reads the
 * controller's round state and sets every human's keys according to its Plan, until the game ends
 * and the winners are declared. The tests compare the scores and rankings with fixed amounts per
 * round.
 */
using System.Collections.Generic;
using System.Linq;
using minigame.MindGamesGame;
using player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    public class MindGamesAltTests : ShortStepMinigameScene
    {
        /// <summary>What a human does each round: press the target's plate at once, a little later, before the lights, or press another plate.</summary>
        private enum Plan { Fast, Slow, Foul, Wrong }

        /// <summary>
        /// The MindGames alt scene: the controller with its three plates, lights, target camera and
        /// displays; the player, cupcake, icon and popup prefabs.
        /// </summary>
        private MindGamesAltController Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos("MindGamesGame_alt", 1f);
            // With one fixed step per frame, each Host.Frame(Step) runs exactly one physics
            // update.
            Time.fixedDeltaTime = Step;

            GameObject playerPrefab = Host.NewPrefab("Minigame/MindGamesGame_alt/PlayerObject");
            MindGamesAltPlayer player = playerPrefab.AddComponent<MindGamesAltPlayer>();
            Set(player, "sfxCharacterVoice", Audio(playerPrefab.transform, "Voice"));
            // The Character child adds a body named MindGamesBody, and the loop below registers
            // one such prefab under every current player's resources path.
            Set(Child(playerPrefab.transform, "Character").AddComponent<AddGameObjectForPlayerIndex>(), "gameObjectName", "MindGamesBody");
            foreach (PlayerProfile profile in game.CurrentPlayers)
            {
                Child<Animator>(Host.NewPrefab(profile.ResourcesPath + "/MindGamesBody").transform, "Body").gameObject.AddComponent<PlayerFaceAnimator>();
            }
            GameObject cupcake = Host.NewPrefab("Minigame/MindGamesGame_alt/Cupcake");
            cupcake.AddComponent<CupcakeTag>();
            cupcake.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material(), new Material() };
            Host.NewPrefab("Minigame/MindGamesGame_alt/CorrectIcon");
            Host.NewPrefab("Minigame/MindGamesGame_alt/FoulIcon");
            Child(Host.NewPrefab("Shared/UI/PopupSquareObject_reverse").transform, "Icon").AddComponent<RawImage>().gameObject.AddComponent<SetImageForPlayerIndex>();

            EnterScene("Scenes/Minigame/MindGamesGame_alt", () =>
            {
                MindGamesAltController controller = BuildController<MindGamesAltController>("MindGamesAlt");
                Transform root = controller.transform;
                Transform canvas = root.Find("Canvas");
                RectTransform scores = Child(canvas, "Scores").GetComponent<RectTransform>();
                Set(controller, "scoreDisplayContainer", scores);
                Set(controller, "scoreDisplays", ScoreDisplays(scores, 4));
                Set(controller, "uiContainer", Child(canvas, "UI").GetComponent<RectTransform>());
                Set(controller, "timeDisplays", Enumerable.Range(0, 4).Select(i => Child<Text>(canvas, "Time" + i)).ToArray());
                Set(controller, "roundDisplay", Child<Text>(canvas, "Round"));
                Set(controller, "staticDisplay", Child(canvas, "Static").GetComponent<RectTransform>());
                Set(controller, "playerPositions", Enumerable.Range(0, 4).Select(i => Child(root, "Position" + i).transform).ToArray());
                Set(controller, "playerIntroPositions", Enumerable.Range(0, 4).Select(i => Child(root, "IntroPosition" + i).transform).ToArray());
                Set(controller, "plateLightsContainer", Child(root, "Lights"));
                List<MindGamesGroup_base> plates = new List<MindGamesGroup_base>();
                // Three plates, indexed 0 to 2, which Play maps to the Left, Right and Up keys.
                for (int i = 0; i < 3; i++)
                {
                    MindGamesAltGroup group = Child<MindGamesAltGroup>(root, "Plate" + i);
                    Set(group, "prefabResourcesPath", "Minigame/MindGamesGame_alt/Cupcake");
                    Set(group, "objectInstanceContainer", Child(group.transform, "Cupcakes").transform);
                    GameObject surface = Child(group.transform, "Surface");
                    surface.transform.localScale = new Vector3(16f, 1f, 16f);
                    Set(group, "groupVisualContainerObject", surface.AddComponent<MeshRenderer>());
                    Set(group, "buttonOutput", Child<RawImage>(group.transform, "Button"));
                    Set(group, "playerIconDisplay", Child<HorizontalLayoutGroup>(group.transform, "Icons"));
                    Set(group, "frostingMats", Enumerable.Range(0, 8).Select(m => new Material()).ToArray());
                    Set(group, "cakeMats", Enumerable.Range(0, 4).Select(m => new Material()).ToArray());
                    Set(group, "wrapperMats", Enumerable.Range(0, 8).Select(m => new Material()).ToArray());
                    plates.Add(group);
                }
                Set(controller, "plateGroups", plates);
                Set(controller, "mainCamera", root.GetComponentInChildren<Camera>());
                Set(controller, "targetCamera", Child<Camera>(root, "TargetCamera"));
                Set(controller, "targetCopycakePosition", Child(root, "TargetPosition").transform);
                foreach (string field in new[] { "introCameraPos_0", "introCameraPos_1", "mainCameraPos" })
                {
                    Set(controller, field, Child(root, field).transform);
                }
                foreach (string field in new[] { "sfxStatic", "sfxStaticEnd", "sfxLightsOn" })
                {
                    Set(controller, field, Audio(root, field));
                }
            });
            // The builder keeps no reference to the controller, so it is found again in the loaded
            // scene.
            return Object.FindObjectOfType<MindGamesAltController>();
        }

        /// <summary>
        /// Runs the rounds, the humans (by player index) pressing as their plans say, until the
        /// winners are declared. Returns the scores the scorer holds.
        /// </summary>
        private double[] Play(MindGamesAltController controller, Dictionary<int, Plan> humans)
        {
            ReadyAllPlayers(20f, 5f);
            GameObject lights = Get<GameObject>(controller, "plateLightsContainer");
            int framesLit = 0;
            // t only counts toward the 300-second timeout. The loop ends when the controller's
            // hasGameEnded becomes true.
            for (float t = 0f; !Get<bool>(controller, "hasGameEnded"); t += Step)
            {
                Assert.True(t < 300f, "Timed out waiting for the rankings");
                bool running = Get<bool>(controller, "isRunningRound");
                // playerInputsRemaining is a bit mask: if bit p is set, player p still has to
                // press this round.
                short remaining = Get<short>(controller, "playerInputsRemaining");
                int correct = Get<int>(controller, "correctPlate");
                // framesLit counts consecutive frames on which a round runs with the lights on,
                // and drops to 0 on any other frame. It is updated before the presses are decided,
                // so on the first lit frame it is already 1.
                framesLit = running && lights.activeSelf ? framesLit + 1 : 0;
                foreach (KeyValuePair<int, Plan> human in humans)
                {
                    int p = human.Key;
                    // For example, remaining = 5 (binary 0101) means players 0 and 2 are waiting.
                    // For p = 1, the test 5 & 2 gives 0, so player 1 is not waiting.
                    bool waiting = running && (remaining & (1 << p)) != 0;
                    // Fast presses on the first lit frame and Slow on the fourth, when framesLit
                    // is 4. Foul presses while the round runs but the lights are still off. Wrong
                    // presses on the first lit frame, like Fast.
                    bool press = waiting && (human.Value == Plan.Fast ? framesLit > 0 : human.Value == Plan.Slow ? framesLit > 3 : human.Value == Plan.Foul ? framesLit == 0 : framesLit > 0);
                    // Wrong takes the plate after the correct one: correct = 2 gives (2 + 1) % 3 =
                    // 0, which is the Left key.
                    int plate = human.Value == Plan.Wrong ? (correct + 1) % 3 : correct;
                    // Every key is set on every frame, so a human's keys are released as soon as
                    // it is no longer waiting.
                    Host.SetKey(LeftKeys[p], press && plate == 0);
                    Host.SetKey(RightKeys[p], press && plate == 1);
                    Host.SetKey(UpKeys[p], press && plate == 2);
                }
                Host.Frame(Step);
            }
            // Ending the game and declaring the winners are separate steps, and the winners must
            // follow within 3 seconds.
            RunUntil(HasDeclaredWinners, 3f, "the winners");
            minigame.Scorer scorer = Get<minigame.Scorer>(controller, "scorer");
            return Enumerable.Range(0, 4).Select(i => scorer.GetScore(i).Value).ToArray();
        }

        [Fact]
        public void AHumanWhoPicksTheTargetsPlateFirstEveryRoundWins()
        {
            MindGamesAltController controller = Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Hard);

            double[] scores = Play(controller, new Dictionary<int, Plan> { { 0, Plan.Fast } });

            // A correct press on the first lit frame earns 6 each round, so across all rounds the
            // human totals 6 × numRounds_c.
            Assert.Equal(6 * MindGamesAltController.numRounds_c, scores[0]);
            Assert.All(scores.Skip(1), s => Assert.True(s < scores[0]));
            // Ranks derives rankings from the scores, and the game's saved rankings must agree
            // with them.
            Assert.Equal(Ranks(scores), Rankings());
            Assert.Equal(1, Rankings()[0]);
        }

        [Fact]
        public void CorrectPicksScoreBySpeedWhileFoulsAndWrongPlatesScoreNothing()
        {
            MindGamesAltController controller = Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);

            double[] scores = Play(controller, new Dictionary<int, Plan> { { 0, Plan.Slow }, { 1, Plan.Fast }, { 2, Plan.Foul }, { 3, Plan.Wrong } });

            int rounds = MindGamesAltController.numRounds_c;
            // Worked through: Slow earns 4 per round against Fast's 6, while Foul and Wrong end
            // every round with 0.
            Assert.Equal(new double[] { 4 * rounds, 6 * rounds, 0, 0 }, scores);
            // Foul and Wrong tie on 0 and share rank 3 behind the two scoring players.
            Assert.Equal(new[] { 2, 1, 3, 3 }, Rankings());
        }
    }
}
