/*
 * Feeds player input through keyboard keys, a joystick, scripted and random sources, and AI state
 * machines, then checks what reaches each profile's events. The shared scene's Recorder does the
 * counting. Each test sets inputs on Host or a device, advances frames, and asserts on hit counts
 * and the last axis values.
 */
using System.Collections.Generic;
using core;
using input;
using input.ai;
using input.integrationTest;
using player;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
    public class InputTests : SharedScene
    {
        [Fact]
        public void HumanKeysReachTheProfileTheMenuAndAMultiSource()
        {
            PlayerProfile first = game.CurrentPlayers[0];
            Recorder player = new Recorder(first);
            Recorder menu = new Recorder(game.MenuPlayer);
            InputMultiSource multi = new InputMultiSource();
            // The multi source takes A from player 1 and horizontal input from both player 1 and
            // player 2.
            multi.AddIAHit(first.inputSource as IAHit);
            multi.AddIHorizontal(first.inputSource as IHorizontal);
            multi.AddIHorizontal(game.CurrentPlayers[1].inputSource as IHorizontal);

            Host.SetKey(KeyCode.Z, true);
            Host.SetKey(KeyCode.LeftArrow, true);
            Frames(1);
            Assert.True(multi.IsAButtonHit());
            // Only player 1 holds left, which gives -1 on its own, yet the multi source reports
            // -0.5, half of that value.
            Assert.Equal(-0.5f, multi.GetHorizontalInput());
            Frames(1);
            // Z is released after two frames, which gives one release. F then adds a second A hit
            // for the menu but none for player 1, so F is another player's A key while the menu
            // counts every player.
            Host.SetKey(KeyCode.Z, false);
            Host.SetKey(KeyCode.F, true);
            Frames(1);

            Assert.Equal(1, player.AHits);
            Assert.Equal(1, player.AReleases);
            Assert.Equal(-1f, player.Horizontal);
            Assert.Equal(2, menu.AHits);
            // With Z up, the multi source no longer reports a hit.
            Assert.False(multi.IsAButtonHit());
        }

        [Fact]
        public void AJoystickDrivesItsPlayerAndTheMenuClampsTheSumOfPlayers()
        {
            Rewired.Joystick pad = Rewired.HostInput.AddJoystick("Pad");
            Recorder player = new Recorder(game.CurrentPlayers[0]);
            Recorder menu = new Recorder(game.MenuPlayer);

            // Player 1 gets 0.75 from the stick while W is held. The menu's vertical is expected
            // to be 1 rather than the 1.75 sum, as the test name describes.
            pad.SetAxis(Rewired.HostInput.LeftStickY, 0.75f);
            pad.SetButton(Rewired.HostInput.ButtonB, true);
            Host.SetKey(KeyCode.W, true);
            Frames(1);

            Assert.Equal(0.75f, player.Vertical, 3);
            Assert.Equal(1, player.BHits);
            Assert.Equal(1f, menu.Vertical);
        }

        [Fact]
        public void ScriptedSourcesGiveOneHitPerPressAndARelease()
        {
            InputSourceTimed timed = new InputSourceTimed(
                new InputSourceTimed.InputState(InputSourceTimed.Inputs.AButton, 0.01f, 1f),
                new InputSourceTimed.InputState(InputSourceTimed.Inputs.AButton, 0.05f, 0f),
                new InputSourceTimed.InputState(InputSourceTimed.Inputs.Horizontal, 0.01f, 0.5f));
            Recorder scripted = new Recorder(NewProfile(timed));
            // The seed is set before the random source is created so its hit count stays
            // repeatable inside the range checked below.
            core.Random.SetSeed(3);
            Recorder random = new Recorder(NewProfile(new InputSourceRandom(), 1));

            Frames(20);

            Assert.Equal(1, scripted.AHits);
            Assert.Equal(1, scripted.AReleases);
            Assert.Equal(0.5f, scripted.Horizontal);
            Assert.InRange(random.AHits, 2, 10);
            // Releases may trail hits by one when a press is still down at the end.
            Assert.InRange(random.AReleases, random.AHits - 1, random.AHits);
            Assert.InRange(random.Horizontal, -1f, 1f);
            Assert.Equal(0, random.PauseHits);
        }

        [Fact]
        public void AComputerPlayersPressBeforeAPauseReachesTheGameOnce()
        {
            StateMachine machine = new StateMachine(new State[] { new DoNothing(), new PressButtonsOverTime(null,
                new PressButtonsOverTime.InputState(0f, isBDown: true), new PressButtonsOverTime.InputState(0.5f)) }, null, PlayerProfile.PlayerType.AI_Hard);
            machine.OnMinigameStart();
            PlayerProfile profile = NewProfile(machine);
            Recorder recorder = new Recorder(profile);
            int pausableBHits = 0;
            profile.OnBButtonHit.Add(new core.command.ExecuteCommandPausable(() => pausableBHits++));

            // B is pressed in this first frame. It is paused across ten frames, yet both the plain
            // and the pausable command count exactly one hit.
            Frames(1);
            time.Time.Pause();
            Frames(10);
            time.Time.Unpause();
            Frames(5);

            Assert.Equal(1, recorder.BHits);
            Assert.Equal(1, pausableBHits);
        }

        [Fact]
        public void GoToPosAndDoThingSteersToItsTargetThenPressesA()
        {
            GameObject mover = new GameObject("Mover");
            Transform target = new GameObject("Target").transform;
            target.position = new Vector3(3f, 0f, 4f);
            GoToPosAndDoThing goTo = new GoToPosAndDoThing(null, mover.transform, target, null, 0.1f, GoToPosAndDoThing.PressA,
                1f, Vector3.right, Vector3.forward, null);
            goTo.NumSuccessesRequired = 1;
            PlayerProfile profile = NewProfile(goTo);
            Recorder recorder = new Recorder(profile);
            bool isDone = false;
            State[] next;

            // At most 200 steps. Each step moves the mover by the recorded input × 0.05 s × 4, so
            // at most 0.2 units per axis. The target at (3, 0, 4) is 5 units away, so it takes at
            // least 20 steps.
            for (int i = 0; i < 200 && !isDone; i++)
            {
                isDone = goTo.OnUpdate(Time.deltaTime, out next);
                Host.Frame(0.05f);
                mover.transform.position += new Vector3(recorder.Horizontal, 0f, recorder.Vertical) * 0.05f * 4f;
            }

            Assert.True(isDone);
            // Arrival is judged against the 0.1 tolerance passed to the constructor.
            Assert.True((mover.transform.position - target.position).magnitude <= 0.1f);
            Assert.Equal(1, recorder.AHits);
        }

        [Fact]
        public void AStateMachineWatchesATargetThenWakesOnItsMessage()
        {
            GameObject watched = new GameObject("Watched");
            watched.AddComponent<BoxCollider>();
            watched.transform.position = new Vector3(0f, 0f, 5f);
            bool isFinished = false;
            FindAndWatchTarget watch = new FindAndWatchTarget(new List<Vector3> { Vector3.forward * 10f }, new GameObject("Eye").transform,
                go => go == watched, go => isFinished,
                new PressButtonsOverTime.InputState(0.2f, left: 1f),
                new PressButtonsOverTime.InputState(0.2f, left: -1f));
            // The idle state only hands over to its A-pressing state once the "Go" message
            // arrives; the lambda builds that state.
            IdleUntilMessage idle = new IdleUntilMessage("Go", () => new PressButtonsOverTime(null, new PressButtonsOverTime.InputState(0f, true),
                new PressButtonsOverTime.InputState(0.1f)));
            StateMachine machine = new StateMachine(new State[] { idle, watch }, null, PlayerProfile.PlayerType.AI_Easy);
            machine.OnMinigameStart();
            Recorder recorder = new Recorder(NewProfile(machine));

            Frames(10, 0.05f);
            float watchingInput = recorder.Horizontal;
            // Once isFinished is true the watch stops, but no A press happens until the message is
            // sent.
            isFinished = true;
            Frames(5, 0.05f);
            Assert.Equal(0, recorder.AHits);
            game.Messenger.SendMessage("Go");
            Frames(5, 0.05f);

            Assert.NotEqual(0f, watchingInput);
            // Horizontal was non-zero while watching and is back to 0 once the machine has moved
            // on.
            Assert.Equal(0f, recorder.Horizontal);
            Assert.Equal(1, recorder.AHits);
        }
    }
}
