/*
 * Runs the post-board menu over a board where player 0 has one finished monster and one unfinished
 * monster, then checks the scoring and the happiness loss that follow. BuildMenu makes a camera
 * with a disabled blur and the menu with four player regions, and registers the monster card and
 * checkbox prefabs. The test fills the save data first, builds the menu, and starts it with the
 * current players and a completion callback. It then advances time in fixed steps of 1/50 second,
 * ending the completed card's leave animation by hand between the two stages.
 */
using System.Linq;
using audio;
using board;
using board.monster;
using player;
using ui;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests.Menus
{
    public class PostBoardMenuTests : MenuScene
    {
        private bool completed;

        /// <summary>
        /// The post-board menu prefab: a panel per player (icon, background, score, monster cards)
        /// and its sounds; the monster card and goal checkbox prefabs; the camera's blur.
        /// </summary>
        private static PostBoardMenuController BuildMenu()
        {
            Make<Camera>("Camera").gameObject.AddComponent<BlurOptimized>().enabled = false;
            PostBoardMenuController menu = Make<PostBoardMenuController>("PostBoardMenu");
            Transform root = menu.transform;
            RectTransform regions = Make<RectTransform>("Regions", root);
            Set(menu, "headerAnimator", Make<Animator>("Header", root));
            Set(menu, "playerRegionsContainer", regions);
            SetImageForPlayerIndex[] icons = new SetImageForPlayerIndex[4];
            Image[] backgrounds = new Image[4];
            TextPlus[] scores = new TextPlus[4];
            PlayerUIRegion[] uis = new PlayerUIRegion[4];
            // Each of the four regions gets an icon, a background and a score in the menu's arrays
            // at the same index i, plus a PlayerUIRegion with three card containers.
            for (int i = 0; i < 4; i++)
            {
                RectTransform region = Make<RectTransform>("Region" + i, regions);
                icons[i] = Make<RawImage>("Icon", region).gameObject.AddComponent<SetImageForPlayerIndex>();
                backgrounds[i] = Make<Image>("Background", region);
                scores[i] = Make<TextPlus>("Score", region);
                uis[i] = Make<PlayerUIRegion>("Monsters", region);
                MonsterDisplayContainer[] containers = new MonsterDisplayContainer[3];
                for (int c = 0; c < 3; c++)
                {
                    containers[c] = Make<MonsterDisplayContainer>("Container" + c, uis[i].transform);
                    Set(containers[c], "myRectTransform", containers[c].gameObject.AddComponent<RectTransform>());
                }
                Set(uis[i], "monsterCardContainers", containers.ToList());
                Set(uis[i], "scoreOutput", Make<Text>("Score", uis[i].transform));
                Set(uis[i], "turnOrderOutput", Make<TextPlus>("Rank", uis[i].transform));
                UVScroll scroll = Make<UVScroll>("Scroll", uis[i].transform);
                Set(scroll, "somethingWithMaterialToScroll", scroll.gameObject.AddComponent<Image>());
            }
            Set(menu, "playerIcons", icons);
            Set(menu, "playerBackgrounds", backgrounds);
            Set(menu, "playerScoreOutputs", scores);
            Set(menu, "playerUIs", uis);
            Set(menu, "sfxMonsterScore", Make<AudioPlayer>("Score", root));
            Set(menu, "sfxMinusPoint", Make<AudioPlayer>("Minus", root));

            // The card prefab is registered under Monster/shared/MonsterDisplay. Its display,
            // animator and MonsterDisplayEnder sit on the root, and the visible parts sit under a
            // Content child.
            GameObject card = Host.NewPrefab("Monster/shared/MonsterDisplay");
            card.AddComponent<RectTransform>();
            MonsterDisplay display = card.AddComponent<MonsterDisplay>();
            Transform content = Make<RectTransform>("Content", card.transform).transform;
            Set(display, "nameOutput", Make<Text>("Name", content));
            Set(display, "iconOutput", Make<RawImage>("Icon", content));
            Set(display, "happinessOutput", Make<Text>("Happiness", content));
            Set(display, "gridBG", Make<RawImage>("Grid", content));
            Set(display, "goalIconContainer", Make<GridLayoutGroup>("Goals", content));
            Set(display, "ambiguityPrompt", Make<RectTransform>("Prompt", content).gameObject);
            Set(display, "condenseStateAnimator", card.AddComponent<Animator>());
            Set(display, "sfxStamped", Make<AudioPlayer>("Stamp", content));
            Set(display, "monsterDisplayEnder", card.AddComponent<MonsterDisplayEnder>());
            Make<ParticleSystem>("Hearts", content);
            Host.NewPrefab("Monster/shared/CheckboxPrefab").AddComponent<RawImage>();
            return menu;
        }

        [Fact]
        public void CompletedMonstersAreScoredAndRemovedAndTheOthersLoseAPoint()
        {
            LocationData.LoadLocationData("Board/Location");
            PlayerData first = game.Save.saveData.Board.Players[0];
            MonsterInstanceData done = new MonsterInstanceData(MonsterData.GetMonster("Blorp"));
            // Both goals met and two visited locations make Blorp the completed monster. Fuzzlet
            // keeps its default data.
            done.GoalsMet = new System.Collections.Generic.List<bool> { true, true };
            done.VisitedLocations = new System.Collections.Generic.List<string> { "Cafe", "Park" };
            MonsterInstanceData waiting = new MonsterInstanceData(MonsterData.GetMonster("Fuzzlet"));
            first.Monsters.Add(done);
            first.Monsters.Add(waiting);
            first.Score = 2;

            PostBoardMenuController menu = BuildMenu();
            menu.Initialize(game.CurrentPlayers.ToList(), () => completed = true);
            // 150 steps of 1/50 second advance three seconds of game time.
            Frames(150, 1f / 50f);      // blur, header, then the completed monsters leave
            Assert.Equal(new[] { "Fuzzlet" }, first.Monsters.Select(m => m.Name));
            Assert.Equal("Blorp", first.ScoredMonsters.Single().Name);
            // The test finds the ender whose display holds Blorp and ends its leave animation
            // directly, then allows one frame for the score to land.
            Object.FindObjectsOfType<MonsterDisplayEnder>().Single(e => e.GetComponent<MonsterDisplay>().myMonster == done).OnLeaveAnimationEnd();
            Frames(1);
            // The score goes from 2 to 6, and the output shows it padded to two digits as 06.
            Assert.Equal(6, first.Score);
            Assert.Equal("06", Get<TextPlus[]>(menu, "playerScoreOutputs")[0].text);
            // The completion callback has not run yet; it waits for the happiness stage.
            Assert.False(completed);

            // 500 more steps of 1/50 second make ten seconds.
            Frames(500, 1f / 50f);      // then the others lose a point of happiness

            // Fuzzlet, which was not completed, ends at happiness 2, and only then has the
            // completion callback fired.
            Assert.Equal(2, waiting.CurrentHappiness);
            Assert.True(completed);
        }
    }
}
