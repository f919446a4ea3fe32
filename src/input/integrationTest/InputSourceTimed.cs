/*
 * Replays a timed list of input events, each applying a button or axis value once its delay since
 * the previous event has elapsed. OnUpdate advances the clock and applies every event that is now
 * due. It carries any overshoot into the next event's delay and unregisters itself from the game's
 * updater after the last event fires. The button states are copied into their previous fields
 * first, so the prior frame's values stay available alongside the new ones.
 */
using System;
using System.Collections.Generic;

namespace input.integrationTest
{
  public class InputSourceTimed : InputSourceWithStatesBase
  {
    private Queue<InputState> inputSequence;

    private InputState upcomingInput;

    public InputSourceTimed(params InputState[] inputs) : base(false)
    {
      if (inputs.Length == 0)
      {
        // Rejecting an empty list means upcomingInput always holds a real event.
        throw new System.ArgumentException("Expected at least one input to be provided to InputSourceTimed.");
      }
      
      inputSequence = new Queue<InputState>(inputs);
      upcomingInput = inputSequence.Dequeue();
    }
    
    protected override void OnUpdate(float t)
    {
      isAButtonPrev = isAButtonHit;
      isBButtonPrev = isBButtonHit;
      isPauseButtonPrev = isPauseButtonHit;
      upcomingInput.timeFromPrevious -= t;
      while (upcomingInput.timeFromPrevious <= 0f)
      {
        ReceiveInput(upcomingInput);
        if (inputSequence.Count == 0)
        {
          core.Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
          return;
        }
        // Overshoot carries forward: with delays of 0.5 and 0.3 and a 0.6 step, the first event
        // fires with -0.1 left, so the second then needs only 0.2 more.
        float timeDeficit = -upcomingInput.timeFromPrevious;
        upcomingInput = inputSequence.Dequeue();
        upcomingInput.timeFromPrevious -= timeDeficit;
      }
    }
    
    private void ReceiveInput(InputState input)
    {
      switch (input.input)
      {
        case Inputs.AButton:
          // Buttons treat any nonzero value as pressed.
          isAButtonHit = input.value != 0f;
          break;
        case Inputs.BButton:
          isBButtonHit = input.value != 0f;
          break;
        case Inputs.PauseButton:
          isPauseButtonHit = input.value != 0f;
          break;
        case Inputs.Horizontal:
          horizontalInput = input.value;
          break;
        case Inputs.Vertical:
          verticalInput = input.value;
          break;
      }
    }
    
    [Serializable]
    public struct InputState
    {
      public Inputs input;
      public float timeFromPrevious;
      public float value;

      public InputState(Inputs input, float timeFromPreviousInput, float value)
      {
        this.input = input;
        this.timeFromPrevious = timeFromPreviousInput;
        this.value = value;
      }
    }
    
    public enum Inputs
    {
      AButton,
      BButton,
      PauseButton,
      Horizontal,
      Vertical,
    }
  }
}
