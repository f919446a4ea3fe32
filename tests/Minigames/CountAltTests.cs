/*
 * Drives the CountAlt scene through the test host: Enter creates a board game with the given
 * player types, enters the scene with Build wiring the controller's private fields to stub
 * children, then finds the controller. Tests read the controller's target, clock and counting flag
 * by reflection each frame, and PressAt turns those readings into A key presses for the humans.
 * Enter must run before ReadyAllPlayers or any run, since it is what sets the controller field
 * that every reading goes through.
 */
using System.Collections.Generic;
using minigame.CountOnIt;
using player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    /// <summary>
    /// CountAlt: five rounds; each round every player presses A once while a hidden clock runs,
    /// and scores 50 less a point per hundredth of a second away from the round's target time.
    /// </summary>
    public class CountAltTests : RankedMinigameScene
    {
        private CountAltController controller;

        private void Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos("CountOnIt_alt");
            EnterScene("Scenes/Minigame/CountAlt", Build);
            // Looked up only after EnterScene, so the instance found is the one Build configured.
            controller = Object.FindObjectOfType<CountAltController>();
        }

        /// <summary>
        /// Builds exactly four players and four time displayers, one per seat, in index order, so
        /// player i's object and display share the index i.
        /// </summary>
        private static void Build()
        {
            CountAltController c = BuildController<CountAltController>("CountAlt");
            Transform root = c.transform;
            var displayers = new List<CountAltPlayerTimeDisplayer>();
            var players = new CountAltPlayer[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject playerObject = Child(root, "Player" + i);
                players[i] = playerObject.AddComponent<CountAltPlayer>();
                Set(players[i], "buttonTransform", Child(playerObject.transform, "Button").transform);
                Set(players[i], "sfxCharacterVoice", Audio(playerObject.transform, "Voice"));
                Child<Animator>(playerObject.transform, "Character");

                CountAltPlayerTimeDisplayer d = Child<CountAltPlayerTimeDisplayer>(root, "Time" + i);
                Set(d, "showOnCounting", Child<Text>(d.transform, "Counting"));
                Set(d, "showOnPress", Child<Text>(d.transform, "Pressed"));
                Set(d, "timeOutput", Child<Text>(d.transform, "Time"));
                MeshRenderer screen = Child<MeshRenderer>(d.transform, "Screen");
                // The screen and grid each get a new material of their own, so the displayer
                // fields pointing at them have a material to work on.
                screen.material = new Material();
                Set(d, "recolorMe", screen);
                RawImage grid = Child<RawImage>(d.transform, "Grid");
                grid.material = new Material();
                Set(d, "gridOutput", grid);
                Set(d, "sfxReveal", Audio(d.transform, "Reveal"));
                displayers.Add(d);
            }
            Set(c, "playerObjects", players);
            Set(c, "timeDisplayers", displayers);
            Set(c, "roundDisplay", Child<Text>(root, "Round"));
            Set(c, "timerDisplay", Child<Text>(root, "Timer"));
            // Three timer colours, in the order white, yellow, red.
            Set(c, "timerColors", new[] { Color.white, Color.yellow, Color.red });
            GameObject menu = Child(root, "RoundMenu");
            menu.AddComponent<Animator>();
            Set(c, "roundMenuContainer", menu.GetComponent<RectTransform>());
            Set(c, "roundMenuStatic", Child(menu.transform, "Static").GetComponent<RectTransform>());
            Set(c, "roundMenuStaticSFX", Audio(root, "Static"));
            Set(c, "roundMenuBloopSFX", Audio(root, "Bloop"));
            Set(c, "mainCamera", c.GetComponentInChildren<Camera>());
            Set(c, "cameraNeutralPosition", Child(root, "CameraNeutral").transform);
            Set(c, "introElements", new[] { Child(root, "Intro").GetComponent<RectTransform>() });
            Set(c, "introTitleImage", Child<RawImage>(root, "Title"));
            Set(c, "sfxIntro", Audio(root, "SfxIntro"));
            Set(c, "sfxTicking", Audio(root, "Ticking"));
            Set(c, "introAnimator", Child<Animator>(root, "IntroAnimator"));
        }

        /// <summary>
        /// Each property reads the private field afresh, so a value is the one current in the frame
        /// it is read in.
        /// </summary>
        private float Target { get { return Get<float>(controller, "currRoundTarget"); } }
        private float Clock { get { return Get<float>(controller, "currRoundTime"); } }
        private bool IsCounting { get { return Get<bool>(controller, "isCounting"); } }

        /// <summary>
        /// Each round, while the clock runs, the human with index i presses A when the clock has
        /// reached the target plus offsets[i] seconds.
        /// </summary>
        private System.Action PressAt(params float[] offsets)
        {
            // Captured by the returned closure, so this state lasts across frames until the test
            // ends.
            bool[] pressed = new bool[4];
            bool wasCounting = false;
            return () =>
            {
                // A switch of IsCounting from false to true marks a new round: the pressed flags
                // are cleared so each human presses again once per round.
                if (IsCounting && !wasCounting)
                {
                    pressed = new bool[4];
                }
                wasCounting = IsCounting;
                for (int i = 0; i < offsets.Length; i++)
                {
                    // Looks one step ahead: with a step of 0.05, a target of 3.0 and an offset of
                    // 0.2, the press goes down in the frame where the clock reads 3.15, as 3.15 +
                    // 0.05 reaches 3.20.
                    bool press = IsCounting && !pressed[i] && Clock + Step >= Target + offsets[i];
                    // The key is written every frame, false when not pressing, so a press lasts
                    // only one frame.
                    Host.SetKey(AKeys[i], press);
                    // Once set, the flag stays true for the rest of the round, which keeps a
                    // second press from happening.
                    pressed[i] |= press;
                }
            };
        }

        [Fact]
        public void TheHumanPressingOnTheTargetBeatsTheComputerPlayers()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Hard, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Easy);
            ReadyAllPlayers(8f, 6f);
            List<int> rankings = RunUntilRanked(150f, PressAt(0f));
            // rankings[i] is player i's place, so this checks that player 0 came first.
            Assert.Equal(1, rankings[0]);
            Assert.DoesNotContain(1, rankings.GetRange(1, 3));
        }

        /// <summary>
        /// Players 0 and 1 press together on the target every round and share first place; player
        /// 2 is 0.2 s late (30 a round) and third; player 3 is 0.6 s late, 60 off the 50 a round, and
        /// scores nothing (never less).
        /// </summary>
        [Fact]
        public void PlayersPressingAtTheSameTimeShareTheirPlace()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            ReadyAllPlayers(8f, 6f);
            List<int> rankings = RunUntilRanked(150f, PressAt(0f, 0f, 0.2f, 0.6f));
            // Tied players share a place and the next one skips it: two firsts, then third.
            Assert.Equal(new[] { 1, 1, 3, 4 }, rankings);
            minigame.Scorer scorer = Get<minigame.Scorer>(controller, "scorer");
            Assert.Equal(0d, scorer.GetScore(3).Value);
            // Equal presses every round give equal totals, which is why the two share first place.
            Assert.Equal(scorer.GetScore(0).Value, scorer.GetScore(1).Value);
        }
    }
}
