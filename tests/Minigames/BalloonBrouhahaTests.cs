/*
 * Runs Balloon Brouhaha games to their rankings. In the standard race player 0 pumps like a human
 * beside two computer players and an idle human. The alt race has computer players only, apart
 * from an idle human. The last test checks the alt variant's lockout after a wrong press. Keys are
 * driven through the host, one frame at a time, and the player's state is read back from its
 * private fields.
 */
using System.Collections.Generic;
using System.Linq;
using minigame.BalloonBrouhaha;
using input;
using UnityEngine;
using Xunit;
using static player.PlayerProfile.PlayerType;

namespace Tests.Minigames
{
    public class BalloonBrouhahaTests : BalloonBrouhahaScene
    {
        /// <summary>Enters the scene, readies everyone and runs until the race starts.</summary>
        private BalloonBrouhahaPlayer[] Start(params player.PlayerProfile.PlayerType[] types)
        {
            BalloonBrouhahaController controller = Enter(types);
            ReadyAllPlayers(15f);
            RunUntil(() => Get<bool>(controller, "hasGameStarted"), 5f, "the start");
            // Sorting by playerIndex makes players[i] player i, which PumpLikeAHuman's key choice
            // relies on.
            return Object.FindObjectsOfType<BalloonBrouhahaPlayer>().OrderBy(p => p.playerIndex).ToArray();
        }

        [Fact]
        public void BalloonsBurstInOrderOfPumpingAndTheOneNeverPumpedIsLast()
        {
            BalloonBrouhahaPlayer[] players = Start(Human, AI_Hard, AI_Easy, Human);

            // The pumping human is expected first, the hard AI second, the easy AI third and the
            // human who never pumps last, within 80 seconds.
            List<int> rankings = RunUntilRanked(80f, () => PumpLikeAHuman(players[0], 0));

            Assert.Equal(new[] { 1, 2, 3, 4 }, rankings);
        }

        [Fact]
        public void AltBalloonsBurstInOrderOfTheAIsSpeedAndTheIdleOneIsLast()
        {
            BalloonBrouhahaAltController controller = EnterAlt(Human, AI_Easy, AI_Hard, AI_Medium);
            ReadyAllPlayers(15f);

            // With the first player idle, the expected ranks are: hard AI first, medium second,
            // easy third, idle human fourth.
            List<int> rankings = RunUntilRanked(150f);

            Assert.Equal(new[] { 4, 3, 1, 2 }, rankings);
        }

        [Fact]
        public void AltWrongPressLocksThePlayerOutForAWhileAndTheRightPressThenAdvances()
        {
            BalloonBrouhahaAltController controller = EnterAlt(Human, Human, Human, Human);
            ReadyAllPlayers(15f);
            RunUntil(() => Get<bool>(controller, "hasGameStarted"), 5f, "the start");
            BalloonBrouhahaAltPlayer player = Object.FindObjectsOfType<BalloonBrouhahaAltPlayer>().First(p => p.playerIndex == 0);
            BalloonBrouhahaAltInputsChooser.SingleInput input = player.GetNextInput(out _);
            bool wantsA = input.firstInput == InputType.Input_ButtonA || input.secondInput == InputType.Input_ButtonA;

            // Pressing the other button than the wanted A is the wrong press that starts the
            // lockout.
            Press(wantsA ? BKeys[0] : AKeys[0]);
            // The right input entered at once falls inside the lockout, so the index stays at 0.
            EnterOnKeyboard(input);
            RunFor(0.2f);
            Assert.Equal(0, Get<int>(player, "currentInputIndex"));

            // About 0.7 seconds after the wrong press the lockout is expected to be over, and the
            // same entry advances the index to 1.
            RunFor(0.5f);
            EnterOnKeyboard(input);
            RunFor(0.2f);
            Assert.Equal(1, Get<int>(player, "currentInputIndex"));
        }

        /// <summary>Player 0 presses every key of the input together for a frame, then lets go.</summary>
        void EnterOnKeyboard(BalloonBrouhahaAltInputsChooser.SingleInput input)
        {
            // A missing second input is skipped, so a single input presses one key; both keys of a
            // pair go down in the same frame.
            KeyCode[] keys = new[] { input.firstInput, input.secondInput }.Where(i => i != null).Select(i => KeyOf(i.Value)).ToArray();
            foreach (KeyCode key in keys)
            {
                Host.SetKey(key, true);
            }
            Frames(1, FrameSeconds);
            foreach (KeyCode key in keys)
            {
                Host.SetKey(key, false);
            }
            Frames(1, FrameSeconds);
        }

        static KeyCode KeyOf(InputType type)
        {
            // Maps to player 0's keys only; any type other than A, B, up, down or left falls
            // through to right.
            return type == InputType.Input_ButtonA ? AKeys[0] : type == InputType.Input_ButtonB ? BKeys[0] : type == InputType.Input_Up ? UpKeys[0]
                : type == InputType.Input_Down ? DownKeys[0] : type == InputType.Input_Left ? LeftKeys[0] : RightKeys[0];
        }
    }
}
