/*
 * Drives the CountOnIt scene through the test host. Enter registers the player object, a character
 * model for each current player, the symbol, the answer card and three background materials before
 * entering the scene, so they all exist when the scene is built; Build then wires the controller's
 * private fields to stub children. The answering helpers read the controller's selections, inputs
 * and correct answer index every frame and tap keys with a one-frame press, one-frame release
 * pattern.
 */
using System.Collections.Generic;
using System.Linq;
using minigame.CountOnIt;
using player;
using shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    /// <summary>
    /// CountOnIt: four rounds of symbols on the TV, three questions each; every correct answer
    /// scores a point.
    /// </summary>
    public class CountOnItTests : RankedMinigameScene
    {
        private CountOnItController controller;

        private void Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos("CountOnIt");

            GameObject playerPrefab = Host.NewPrefab("Minigame/CountOnIt/PlayerObject");
            CountOnItPlayer player = playerPrefab.AddComponent<CountOnItPlayer>();
            Set(player, "sfxCharacterVoice", Audio(playerPrefab.transform, "Voice"));
            // Canvas, thinking animator and selection popup are stubs the player component is
            // given to act on.
            Set(player, "myCanvas", Child<Canvas>(playerPrefab.transform, "Canvas"));
            Set(player, "thinkingAnimator", Child<Animator>(playerPrefab.transform, "Thinking"));
            GameObject popup = Child(playerPrefab.transform, "Popup");
            popup.AddComponent<Animator>();
            Child<RawImage>(popup.transform, "Icon");
            Child<Text>(popup.transform, "Label");
            Set(player, "selectionPopup", popup);
            // The name set here matches the model prefab registered below under each current
            // player's ResourcesPath.
            Set(Child<AddGameObjectForPlayerIndex>(playerPrefab.transform, "Character"), "gameObjectName", "CountOnItModel");
            foreach (PlayerProfile profile in game.CurrentPlayers)
            {
                // One model for each current player, each with an Animator and a face animator.
                GameObject model = Host.NewPrefab(profile.ResourcesPath + "/CountOnItModel");
                model.AddComponent<Animator>();
                model.AddComponent<PlayerFaceAnimator>();
            }

            GameObject symbol = Host.NewPrefab("Minigame/CountOnIt/SymbolObject");
            CountOnItSymbol symbolComponent = symbol.AddComponent<CountOnItSymbol>();
            Set(symbolComponent, "myRigidbody", symbol.AddComponent<Rigidbody>());
            Set(symbolComponent, "imageOutput", Child<RawImage>(symbol.transform, "Image"));

            GameObject card = Host.NewPrefab("Minigame/CountOnIt/AnswerCard");
            CountOnItAnswerCard answerCard = card.AddComponent<CountOnItAnswerCard>();
            // The card's outputs are public properties, set directly rather than through Set.
            answerCard.IconOutput = Child<RawImage>(card.transform, "Icon");
            answerCard.TextOutput = Child<Text>(card.transform, "Text");
            answerCard.InputOutput = Child<RawImage>(card.transform, "Input");

            foreach (string material in new[] { "BGSquareMat", "BG5TileMat", "BGLooseMat" })
            {
                // Three materials are registered under the Colors folder, one for each name.
                Host.RegisterResource("Minigame/CountOnIt/Colors/" + material, new Material());
            }

            EnterScene("Scenes/Minigame/CountOnIt", Build);
            controller = Object.FindObjectOfType<CountOnItController>();
        }

        private static void Build()
        {
            CountOnItController c = BuildController<CountOnItController>("CountOnIt");
            Transform root = c.transform;
            Set(c, "musicPlayer_main", Audio(root, "MusicMain"));
            Set(c, "musicPlayer_chip", Audio(root, "MusicChip"));
            Set(c, "scoreOutputs", ScoreDisplays(root, 4).ToList());
            Set(c, "playerPositions", Enumerable.Range(0, 4).Select(i => Child(root, "Position" + i).transform).ToArray());
            // Six one-pixel textures named Icon0 to Icon5 serve as the icons a round can use.
            Set(c, "possibleIcons", Enumerable.Range(0, 6).Select(i => new Texture2D(1, 1) { name = "Icon" + i }).ToList());
            Set(c, "mainCamera", c.GetComponentInChildren<Camera>());
            Set(c, "cameraNeutralPosition", Child(root, "CameraNeutral").transform);
            Set(c, "cameraTargetPosition", Child(root, "CameraTarget").transform);
            Set(c, "tvContents", Child(root, "TV").GetComponent<RectTransform>());
            Set(c, "symbolContainer", Child(root, "Symbols").transform);
            GameObject menu = Child(root, "QuestionMenu");
            menu.AddComponent<Animator>();
            Child<Text>(menu.transform, "Question");
            // The question menu starts inactive.
            menu.SetActive(false);
            Set(c, "questionMenuContainer", menu.GetComponent<RectTransform>());
            Set(c, "questionMenuStatic", Child(menu.transform, "Static").GetComponent<RectTransform>());
            Set(c, "questionMenuStaticSFX", Audio(root, "Static"));
            Set(c, "questionMenuBloopSFX", Audio(root, "Bloop"));
            Set(c, "answerCardContainer", Child<GridLayoutGroup>(root, "Cards"));
            GameObject background = Child(root, "SymbolBackground");
            background.AddComponent<MeshRenderer>().material = new Material();
            Rigidbody backgroundBody = background.AddComponent<Rigidbody>();
            // Gravity is off on the background body so that it does not fall on its own.
            backgroundBody.useGravity = false;
            Set(c, "symbolBGObject", backgroundBody);
            Set(c, "timerOutputText", Child<Text>(root, "Timer"));
            Set(c, "introElements", new[] { Child(root, "Intro").GetComponent<RectTransform>() });
            Set(c, "introTitleImage", Child<RawImage>(root, "Title"));
            Set(c, "sfxIntro", Audio(root, "SfxIntro"));
            Set(c, "introAnimator", Child<Animator>(root, "IntroAnimator"));
            Set(c, "fakeGameText", Child<Text>(root, "FakeGameText"));
        }

        /// <summary>The key of player 0 for each input an answer card can be chosen with.</summary>
        private static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode>
        {
            { "DIRECTIONLEFT", KeyCode.LeftArrow },
            { "DIRECTIONRIGHT", KeyCode.RightArrow },
            { "DIRECTIONUP", KeyCode.UpArrow },
            { "DIRECTIONDOWN", KeyCode.DownArrow },
            { "ABUTTON", KeyCode.Z },
            { "BBUTTON", KeyCode.X }
        };

        /// <summary>
        /// While player 0 has not answered the open question, taps the key of the correct answer
        /// (pressed one frame, released the next); counts the questions answered.
        /// </summary>
        private System.Action AnswerCorrectly(int[] answered)
        {
            // Whether a key was pressed last frame; held in the closure between frames.
            bool down = false;
            return () =>
            {
                // Every key is released first, so a key pressed last frame is up in this one.
                foreach (KeyCode key in Keys.Values)
                {
                    Host.SetKey(key, false);
                }
                List<int> selections = Get<List<int>>(controller, "playerSelections");
                // A question is open while all four selections exist and player 0's is still below
                // zero.
                bool open = selections.Count == 4 && selections[0] < 0;
                if (open && !down)
                {
                    List<string> inputs = Get<List<string>>(controller, "inputsForCurrentRound");
                    // correctAnswerIndex picks the input name, and Keys turns it into player 0's
                    // key.
                    Host.SetKey(Keys[inputs[Get<int>(controller, "correctAnswerIndex")]], true);
                }
                // The question closed after a press, so this counts as one answer; it is counted
                // once, since down is then cleared.
                if (!open && down)
                {
                    answered[0]++;
                }
                // Alternates while the question stays open: pressed in one frame, released in the
                // next, pressed again in the one after that, until the answer registers.
                down = open && !down;
            };
        }


        /// <summary>
        /// Each human taps, while their answer to the open question is not in, the key of the
        /// correct answer (right[i]) or of a wrong one (pressed one frame, released the next).
        /// </summary>
        private System.Action AnswerAll(params bool[] right)
        {
            // maps and names are parallel: a name's index in names selects the key array, and the
            // player index selects the key within it.
            KeyCode[][] maps = { LeftKeys, RightKeys, UpKeys, DownKeys, AKeys, BKeys };
            string[] names = { "DIRECTIONLEFT", "DIRECTIONRIGHT", "DIRECTIONUP", "DIRECTIONDOWN", "ABUTTON", "BBUTTON" };
            bool[] down = new bool[right.Length];
            return () =>
            {
                List<int> selections = Get<List<int>>(controller, "playerSelections");
                List<string> inputs = Get<List<string>>(controller, "inputsForCurrentRound");
                int correct = Get<int>(controller, "correctAnswerIndex");
                for (int i = 0; i < right.Length; i++)
                {
                    foreach (KeyCode[] map in maps)
                    {
                        Host.SetKey(map[i], false);
                    }
                    bool open = selections.Count == 4 && selections[i] < 0;
                    if (open && !down[i])
                    {
                        // A wrong answer takes the next input, wrapping round, so with two or more
                        // inputs it is never the correct one.
                        int choice = right[i] ? correct : (correct + 1) % inputs.Count;
                        Host.SetKey(maps[System.Array.IndexOf(names, inputs[choice])][i], true);
                    }
                    // Same toggle as in AnswerCorrectly, but kept separately for each player.
                    down[i] = open && !down[i];
                }
            };
        }

        [Fact]
        public void TheHumanAnsweringEveryQuestionRightBeatsTheComputerPlayers()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Hard, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Easy);
            ReadyAllPlayers(10f, 6f);
            // Symbols move by physics plainly: one fixed step a frame keeps the long game quick.
            Time.fixedDeltaTime = 0.1f;
            // A one-element array, so the count the closure raises is seen here.
            int[] answered = new int[1];
            List<int> rankings = RunUntilRanked(400f, AnswerCorrectly(answered), 0.1f);
            // 12 is four rounds of three questions, all answered.
            Assert.Equal(12, answered[0]);
            Assert.Equal(1, rankings[0]);
            // No other player shares player 0's first place.
            Assert.DoesNotContain(1, rankings.GetRange(1, 3));
        }

        /// <summary>
        /// Players 0 and 1 answer every question right and share first place with 12 points;
        /// players 2 and 3 answer every one wrong, lose nothing for it (0, never less) and share
        /// third place.
        /// </summary>
        [Fact]
        public void WrongAnswersCostNothingAndEqualScoresShareTheirPlace()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            ReadyAllPlayers(10f, 6f);
            // Same fixed step as in the previous test, for the same reason.
            Time.fixedDeltaTime = 0.1f;
            List<int> rankings = RunUntilRanked(400f, AnswerAll(true, true, false, false), 0.1f);
            // Both pairs tie: the two firsts share 1, and the next place is 3 rather than 2.
            Assert.Equal(new[] { 1, 1, 3, 3 }, rankings);
            minigame.Scorer scorer = Get<minigame.Scorer>(controller, "scorer");
            Assert.Equal(new[] { 12d, 12d, 0d, 0d }, Enumerable.Range(0, 4).Select(i => scorer.GetScore(i).Value));
        }
    }
}
