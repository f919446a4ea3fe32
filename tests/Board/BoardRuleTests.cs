/*
 * Tests of the board's rules, each run on a fresh boot from BoardScene. They cover goal scoring at
 * locations, the draft skipping full hands and offering a catch-up monster, a human choosing among
 * fitting goals, rollback when the board is left mid-turn, how BoardData keeps minigame rankings,
 * and the weighted drawing of minigames. Scoring, BoardData and the minigame selector are called
 * directly. The other tests build a board with SetUpBoard, enter it, drive players with key
 * presses and frames, and then check the save data and the board's own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using board;
using board.monster;
using player;
using ui;
using UnityEngine;
using Xunit;
using Human = player.PlayerProfile.PlayerType;

namespace Tests.Board
{
    /// <summary>
    /// The rules and branches the board's jobs rest on.
    /// </summary>
    public class BoardRuleTests : BoardScene
    {
        private static MonsterInstanceData New(string name)
        {
            return new MonsterInstanceData(MonsterData.GetMonster(name));
        }

        [Fact]
        public void AStopMeetsOneGoalPerLocationAndMarksSeveralFittingGoalsForTheChoice()
        {
            // Monster and location data are loaded from their resource paths before the scorer
            // looks them up.
            MonsterData.LoadMonsterData("Monster");
            LocationData.LoadLocationData("Board/Location");
            List<SpaceBase> spaces = new List<SpaceBase>();
            foreach (string name in new[] { "Cafe", "Market", "Park", "StartSpace" })
            {
                SpaceLocation space = new GameObject(name).AddComponent<SpaceLocation>();
                space.LocationName = name;
                spaces.Add(space);
            }
            // The scorer takes its location data from these four spaces. Museum is not among them.
            MonsterScorer.LoadLocationDataForCurrentBoard(spaces);
            MonsterScorer scorer = new MonsterScorer();

            MonsterInstanceData blorp = New("Blorp");
            Assert.True(scorer.ScoreForLocation(blorp, "Cafe"));
            // A second stop at Cafe meets nothing, because a location counts once per monster.
            Assert.False(scorer.ScoreForLocation(blorp, "Cafe"));
            Assert.False(scorer.ScoreForLocation(blorp, "Market"));
            Assert.False(scorer.ScoreForLocation(blorp, "StartSpace"));
            // A location outside the board returns false rather than throwing.
            Assert.False(scorer.ScoreForLocation(blorp, "Museum"));
            // Blorp has two goals. Only the first, met at Cafe, is flagged, and its slot records
            // the location.
            Assert.Equal(new[] { true, false }, blorp.GoalsMet);
            Assert.Equal(new[] { "Cafe", null }, blorp.VisitedLocations);

            MonsterInstanceData wobble = New("Wobble");
            Assert.True(scorer.ScoreForLocation(wobble, "Market"));
            // Wobble has two goals that fit Market. Both are flagged and both slots carry the
            // prompt-marked name while the choice is open, and the third goal stays unmet.
            Assert.Equal(new[] { true, true, false }, wobble.GoalsMet);
            Assert.Equal(new[] { "<PROMPT>Market", "<PROMPT>Market", null }, wobble.VisitedLocations);
            // A second Market stop scores nothing, even while the choice is still open.
            Assert.False(scorer.ScoreForLocation(wobble, "Market"));

            MonsterInstanceData fuzzlet = New("Fuzzlet");
            Assert.True(scorer.ScoreForLocation(fuzzlet, "Park"));
            // Fuzzlet's Park goal is its second, so the first slot stays null.
            Assert.Equal(new[] { null, "Park" }, fuzzlet.VisitedLocations);

            MonsterInstanceData grumbo = New("Grumbo");
            Assert.True(scorer.ScoreForLocation(grumbo, "Park"));
            Assert.Equal(new[] { true, false, false }, grumbo.GoalsMet);
        }

        [Fact]
        public void PlayersWithFullHandsAreSkippedAndATrailingPlayerIsOfferedUnicoon()
        {
            // This is turn 2 of 5 with player 2 an easy AI. On turn 2, SetUpBoard places player i
            // on space 2 + i.
            SetUpBoard(2, 5, new[] { 1, 2, 3, 4 }, Human.Human, Human.Human, Human.AI_Easy, Human.Human);
            // With a hand limit of one, player 0's Blorp fills its hand.
            Data.MonsterMax = 1;
            Data.Players[0].Monsters.Add(New("Blorp"));
            // Player 1, on 10, trails the others at 30, 25 and 28.
            int[] scores = { 30, 10, 25, 28 };
            for (int i = 0; i < 4; i++)
            {
                Data.Players[i].Score = scores[i];
            }

            EnterBoard();
            // The offered monsters are captured before anyone drafts.
            List<string> offered = TheBoard.DraftableMonsterData.Select(m => m.DataName).ToList();
            List<int> order = DraftAll();

            Assert.Empty(Host.Exceptions);
            Assert.Equal(5, offered.Count);
            Assert.Contains("Unicoon", offered);
            Assert.DoesNotContain("Zib", offered);
            // Player 0 is skipped as full, and AI player 2 drafts without being recorded, which
            // leaves 1 then 3.
            Assert.Equal(new[] { 1, 3 }, order);
            Assert.Equal("Blorp", Data.Players[0].Monsters.Single().DataName);
            // Every player ends with one monster, the AI included.
            Assert.All(Data.Players, p => Assert.Single(p.Monsters));
            Assert.Equal(new[] { 1, 2, 3, 4 }, Rankings);
        }

        [Fact]
        public void AHumanChoosesWhichOfSeveralFittingGoalsAStopMeets()
        {
            SetUpBoard(2, 5, new[] { 1, 2, 3, 4 }, Human.Human, Human.Human, Human.Human, Human.Human);
            Data.MonsterMax = 1;
            for (int i = 0; i < 4; i++)
            {
                Data.Players[i].Monsters.Add(New(i == 0 ? "Wobble" : "Blorp"));
            }
            EnterBoard();
            // Waits up to 200 frames of 0.1 seconds for player 0's moves to be counted.
            Assert.True(RunUntil(() => Player(0).MovesLeft.Value > 0, 20f, 0.1f));
            MonsterInstanceData wobble = Data.Players[0].Monsters[0];

            // Stopping at Market gives Wobble two fitting goals, which puts the player into the
            // thinking state.
            Walk(0, "Market");
            PressA(0);
            Assert.True(RunUntil(() => Player(0).GetPlayerAnimator().GetBool("IsLocationThinking"), 5f));
            Frames(20, 0.05f);
            // A push towards 0 degrees presses right, and A then confirms. The assertions show
            // that the second Market goal was picked.
            Push(0, 0);
            PressA(0);
            Assert.True(RunUntil(() => !Player(0).GetPlayerAnimator().GetBool("IsLocationStop"), 10f));

            Assert.Empty(Host.Exceptions);
            // Only the chosen goal stays met, and its slot holds Market without the prompt mark.
            Assert.Equal(new[] { false, true, false }, wobble.GoalsMet);
            Assert.Equal(new[] { null, "Market", null }, wobble.VisitedLocations);
        }

        [Fact]
        public void LeavingTheBoardBeforeTheTurnEndsPutsThePlayersBackAsTheTurnBegan()
        {
            SetUpBoard(2, 5, new[] { 1, 2, 3, 4 }, Human.Human, Human.Human, Human.Human, Human.Human);
            // This overrides the 2 that SetUpBoard gave player 0 for turn 2, so it can be checked
            // after the reboot.
            Data.Players[0].CurrentSpace = 4;
            Data.Players[0].Monsters.Add(New("Blorp"));
            EnterBoard();
            DraftAll();
            Walk(0, "Park");
            PressA(0);
            Frames(10);
            // The draft and the Park stop have given player 0 a second monster, mid-turn.
            Assert.Equal(2, Data.Players[0].Monsters.Count);

            game.SceneChanger.DoSceneChange(MainMenuScenePath, false);
            Frames(1);

            Assert.Empty(Host.Exceptions);
            // Reboots, reading the save from the save folder as a new start would.
            Boot();
            PlayerData player = Data.Players[0];
            // The turn's changes are gone: player 0 is back on space 4 with no visited locations
            // and only Blorp, with neither of its goals met, and the others have no drafted
            // monsters.
            Assert.Equal(4, player.CurrentSpace);
            Assert.Empty(player.VisitedLocations);
            Assert.Equal("Blorp", player.Monsters.Single().DataName);
            Assert.Equal(new[] { false, false }, player.Monsters[0].GoalsMet);
            Assert.All(Data.Players.Skip(1), p => Assert.Empty(p.Monsters));
        }

        [Fact]
        public void MinigameRankingsAreKeptPerPlayerInTheGameState()
        {
            BoardData data = new BoardData();
            data.SetInitialBoardState();
            data.SetMinigameRankings(new[] { 2, 4, 1, 2 });
            Assert.Equal(new[] { 2, 4, 1, 2 }, data.GetMinigameRankings());
            // A fresh initial state counts as both on the board and in a minigame. Tied rankings
            // are stored as given.
            Assert.True(data.IsInBoard() && data.IsInMinigame());

            data.SetMinigameState(false);
            Assert.False(data.IsInMinigame());
            Assert.Equal(new[] { 2, 4, 1, 2 }, data.GetMinigameRankings());
            // Entering a minigame with the second flag set resets every ranking to 1.
            data.SetMinigameState(true, true);
            Assert.Equal(new[] { 1, 1, 1, 1 }, data.GetMinigameRankings());
            Assert.True(data.IsInBoard());

            // Each of these throws: one holds a 5, one a 0, and one has five entries.
            Assert.Throws<ArgumentException>(() => data.SetMinigameRankings(new[] { 1, 5 }));
            Assert.Throws<ArgumentException>(() => data.SetMinigameRankings(new[] { 0 }));
            Assert.Throws<ArgumentException>(() => data.SetMinigameRankings(new[] { 1, 2, 3, 4, 1 }));
        }

        [Fact]
        public void MinigamesAreDrawnByWeightWithoutRepeatsUntilEachHasBeenDrawn()
        {
            MinigameDataSet set = new MinigameDataSet();
            // The weights are 1, 3 and 0 for A, B and C, and duplicates are off.
            set.Minigames.Add(new MinigameDataSet.MinigameDataEntry("SceneA", "A_name", "A_free", "A", 1, false, false));
            set.Minigames.Add(new MinigameDataSet.MinigameDataEntry("SceneB", "B_name", "B_free", "B", 3, false, false));
            set.Minigames.Add(new MinigameDataSet.MinigameDataEntry("SceneC", "C_name", "C_free", "C", 0, false, false));

            List<string> drawn = MinigameSelector.Select(5, set);
            Assert.Equal(5, drawn.Count);
            // Each of A and B is drawn once before either repeats, so the first two draws, and
            // then the next two, are A and B in some order.
            Assert.Equal(new[] { "A", "B" }, drawn.Take(2).OrderBy(n => n));
            Assert.Equal(new[] { "A", "B" }, drawn.Skip(2).Take(2).OrderBy(n => n));
            // C's weight of 0 keeps it out of every draw.
            Assert.DoesNotContain("C", drawn);
            Assert.Equal(core.Game.Instance.Save.saveData.GetDefaultBoard().TurnTotal, MinigameSelector.Select(-1, set).Count); // more than the two minigames

            set.CanDuplicateSelections = true;
            // A seeded random with seed 3 makes the 400 draws repeat from run to run.
            core.Random.Instance = new core.random.SeededRandom();
            core.Random.SetSeed(3);
            List<string> many = MinigameSelector.Select(400, set);
            int bs = many.Count(n => n == "B");
            // B holds 3 of the total weight of 4, so about 300 of the 400 draws are expected, and
            // the range allows 40 either way.
            Assert.InRange(bs, 260, 340);

            Assert.Equal("FishBowl", MinigameSelector.GetSceneName("FishBowl"));
            // A known name maps to its scene name, while an unknown name throws.
            Assert.Throws<ArgumentException>(() => MinigameSelector.GetSceneName("Nothing"));
        }
    }
}
