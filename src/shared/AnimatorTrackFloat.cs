using System;
using core;
using core.command;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// While enabled, listens to a stack of float inputs (such as a player's vertical and
    /// horizontal input) and eases one animator float per input value toward it, through the
    /// game's updater. The parameter names are given in the order of the input values.
    /// </summary>
    public class AnimatorTrackFloat : IDisposable
    {
        private Animator animator;
        private CommandStack<float> inputStack;
        private ICommand<float> inputCommand;
        private float lerpTime;
        private string[] parameterNames;
        private float[] targets;
        private bool isEnabled;

        /// <summary>
        /// isPausable: input arriving while the game is paused is ignored. Each frame a parameter
        /// covers dt / lerpTime of the remaining gap to its input; a lerpTime of 0 or less sets it
        /// at once.
        /// </summary>
        public AnimatorTrackFloat(Animator animator, CommandStack<float> inputStack, int numArgs, bool isPausable, float lerpTime, params string[] parameterNames)
        {
            if (parameterNames.Length != numArgs)
            {
                throw new ArgumentException(string.Format("Expected {0} parameter names, got {1}.", numArgs, parameterNames.Length));
            }
            this.animator = animator;
            this.inputStack = inputStack;
            this.lerpTime = lerpTime;
            this.parameterNames = parameterNames;
            targets = new float[numArgs];
            inputCommand = isPausable ? new ExecuteWithArgsPausable<float>(numArgs, OnInput) : new ExecuteWithArgsCommand<float>(numArgs, OnInput);
        }

        public void Enable()
        {
            if (!isEnabled)
            {
                inputStack.Add(inputCommand);
                Game.Instance.Updater.RegisterForUpdate(OnUpdate);
                isEnabled = true;
            }
        }

        /// <summary>
        /// Stops listening; the parameters keep the values they reached.
        /// </summary>
        public void Disable()
        {
            if (isEnabled)
            {
                inputStack.Remove(inputCommand);
                Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
                isEnabled = false;
            }
        }

        public void Dispose()
        {
            // An owner's OnDestroy may call this after the game is gone.
            if (Game.Instance != null)
            {
                Disable();
            }
        }

        private void OnInput(params float[] input)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                targets[i] = input[i];
            }
        }

        private void OnUpdate(float dt)
        {
            if (animator == null)
            {
                Disable();
                return;
            }

            float step = lerpTime > 0f ? Mathf.Min(1f, dt / lerpTime) : 1f;
            for (int i = 0; i < parameterNames.Length; i++)
            {
                float current = animator.GetFloat(parameterNames[i]);
                animator.SetFloat(parameterNames[i], current + (targets[i] - current) * step);
            }
        }
    }
}
