/*
 * Plays the LootenannyAlt scene through whole games and checks scoring, rankings, how rounds end
 * and the water penalty. Each test starts the scene with chosen player types and waits up to 15 s
 * for the instruction displayer that follows the intro. It then readies everyone and plays the
 * rounds, either through computer players or by putting hands on cards and pressing A directly.
 * Rankings are indexed by player: 1 is best, and tied players share a place.
 */
using System.Collections.Generic;
using minigame;
using minigame.Lootenanny;
using player;
using Xunit;

namespace Tests.Minigames
{
    public class LootenannyAltTests : LootenannyAltScene
    {
        [Fact]
        public void ComputerPlayersBuildBurgersOverFourRoundsAndOutscoreAnIdleHuman()
        {
            StartLootenannyAlt(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Hard, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Easy);
            RunWhile(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 15f, "the intro's burger");
            ReadyAllPlayers();
            List<int> rankings = RunUntilRanked(300f);

            // All rounds were played; the idle human scored nothing, and every computer player
            // scored and ranks ahead of the human, with a lower number, which leaves the human
            // fourth.
            Assert.Equal(LootenannyAltController.numRounds_c, Get<int>(controller, "currentRound"));
            Assert.Equal(0, Score(0));
            for (int i = 1; i < 4; i++)
            {
                Assert.True(Score(i) > 0, "player " + i + " scored nothing");
                Assert.True(rankings[i] < rankings[0]);
            }
            Assert.Equal(4, rankings[0]);
        }

        [Fact]
        public void RoundsLeftUnfinishedEndOnTheTimerAndEqualScoresShareFirstPlace()
        {
            StartLootenannyAlt(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            RunWhile(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 15f, "the intro's burger");
            ReadyAllPlayers();
            float start = UnityEngine.Time.time;
            List<int> rankings = RunUntilRanked(300f);

            // No one takes a bun, so only the 30 s timer ends each of the four rounds.
            Assert.Equal(LootenannyAltController.numRounds_c, Get<int>(controller, "currentRound"));
            // Four rounds of 30 s each means at least 120 s of game time passed after the players
            // were readied.
            Assert.True(UnityEngine.Time.time - start >= LootenannyAltController.numRounds_c * 30f);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(0, Score(i));
                // With every score at 0, all four players tie at rank 1.
                Assert.Equal(1, rankings[i]);
            }
        }

        [Fact]
        public void AnIngredientTakenJustBeforeTheTimerEndsTheRoundLeavesInputOffThroughTheScoring()
        {
            StartLootenannyAlt(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            RunWhile(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 15f, "the intro's burger");
            ReadyAllPlayers();
            RunUntil(() => Get<bool>(controller, "isInRound"), 30f, "the round");
            ui.TimerDisplay timer = Get<ui.TimerDisplay>(controller, "timer");
            // Waits until the timer's TimeElapsed value drops below 0.3, just before the round
            // ends on time.
            RunUntil(() => timer.TimeElapsed < 0.3f, 35f, "the timer's last moment");
            // Only a card that is not a bun is taken, so the pick cannot end the round and only
            // the timer can.
            LootenannyAltCard card = System.Array.Find(Get<LootenannyAltCardSpawn>(controller, "currentSpawner").GetComponentsInChildren<LootenannyAltCard>(), c => !c.IsBun);
            players[0].transform.position = card.GetComponentInChildren<UnityEngine.Collider>().transform.position;
            // One frame lets the hand's trigger register the card before A is pressed.
            UnityEngine.Host.Frame(FrameStep);
            Press(AKeys[0]);
            Assert.True(card.HasBeenChosen);

            // The round ends on the timer within the 0.7 s press wait; its end must not give input back.
            RunUntil(() => !Get<bool>(controller, "isInRound"), 1f, "the round's end");
            // The extra second covers the scoring that follows the round's end.
            RunFor(1f);
            Assert.False(players[0].IsInputEnabled);
        }

        [Fact]
        public void BeefBurgersWithCheeseAndBaconRunShortOfWaterOverFourRoundsButPlantBurgersDoNot()
        {
            StartLootenannyAlt(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            RunWhile(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 15f, "the intro's burger");
            ReadyAllPlayers();
            List<LootenannyAltData> ingredients = core.YamlHandler.LoadYamlResource<List<LootenannyAltData>>("Minigame/Lootenanny_alt/Ingredients");
            string[][] burgers = { new[] { "Burger_Beef", "Burger_Cheddar", "Burger_Bacon", "Burger_TopBun" }, new[] { "Burger_Lentil", "Burger_Lettuce", "Burger_TopBun" } };
            // penalised[p] becomes true once any watched frame shows player p the
            // insufficient-water text, and it stays true because watch only ORs into it.
            bool[] penalised = new bool[2];
            System.Action watch = () =>
            {
                for (int p = 0; p < 2; p++)
                {
                    penalised[p] |= System.Array.Exists(players[p].GetComponentsInChildren<ui.TextPlus>(), t => t.text == "BurgerBonus_InsufficientWater");
                }
            };
            // watch runs only on the frames of the waits it is passed to: the wait for each round
            // to start and the final wait for the winners.
            for (int round = 0; round < LootenannyAltController.numRounds_c; round++)
            {
                RunUntil(() => Get<bool>(controller, "isInRound"), 30f, "the round", watch);
                LootenannyAltCard[] cards = Get<LootenannyAltCardSpawn>(controller, "currentSpawner").GetComponentsInChildren<LootenannyAltCard>();
                for (int p = 0; p < 2; p++)
                {
                    for (int i = 0; i < burgers[p].Length; i++)
                    {
                        // A card on the table is made the ingredient; the hand goes over it and A takes it.
                        LootenannyAltCard card = cards[4 * p + i];
                        // Player 0 uses cards 0 to 3 and player 1 uses cards 4 to 6, so the two
                        // players never share a card out of the 25 places.
                        card.Initialize(ingredients.Find(d => d.Name == burgers[p][i]).CloneWithValue());
                        players[p].transform.position = card.GetComponentInChildren<UnityEngine.Collider>().transform.position;
                        UnityEngine.Host.Frame(FrameStep);
                        Press(AKeys[p]);
                        // 0.8 s per pick is longer than the 0.7 s press wait, so each next card is
                        // taken by a hand that is free again.
                        RunFor(0.8f);
                    }
                }
                // The two idle players leave the timer to end the round.
                RunUntil(() => !Get<bool>(controller, "isInRound"), 35f, "the round's end");
            }
            RunUntil(HasDeclaredWinners, 60f, "the winners", watch);

            Assert.True(penalised[0]);
            Assert.False(penalised[1]);
            // Player 1 keeps between 1 and 9999 water, and its panel text, passed through the
            // language lookup, reads that amount followed by L.
            Assert.InRange(players[1].WaterCurrent, 1, 9999);
            Assert.Equal(players[1].WaterCurrent + "L", core.TextByLanguage.Get(Get<UnityEngine.UI.Text>(players[1], "waterRemainingText").text));
        }
    }
}
