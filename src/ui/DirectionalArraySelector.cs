/*
 * Lets one player step through a list with a stick and confirm an item. EnableInput pushes a
 * select command and a direction command onto the given command stacks. Direction input moves
 * currentSelection and redraws through howToDisplay, and confirming calls onSelection once and
 * takes both commands back off the stacks. When canPause is set, the pausable command variants are
 * used and held-stick timing uses scaled time, so a paused game freezes it. Dispose, also run by
 * the finalizer, removes the commands once.
 */
using core;
using core.command;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ui
{
    public class DirectionalArraySelector<T> : IDisposable
    {
        [Serializable]
        public class ContentsList<U>
        {
            public int DefaultIndex { get; set; }
            public List<U> Contents { get; set; }
        }
        protected List<T> contents;
        protected int currentSelection;
        private bool hasSelectionBeenMade = false;
        private bool hasBeenDisposed;

        private Vector2 positiveDirection;
        private ICommand selectCommand;
        private ICommand<float> directionalCommand;
        private CommandStack selectInputStack;
        private CommandStack<float> directionInputStack;
        private Callbacks.VoidT<T> howToDisplay;
        private Callbacks.VoidT<T> onSelection;
        private float timeSinceSelectionChange = 0f;
        private const float timeUntilRepeatAllowed_c = 0.6f;
        private bool canPause;

        public void Initialize(Vector2 positiveDirection, CommandStack selectInputStack, CommandStack<float> directionInputStack, ContentsList<T> contents, Callbacks.VoidT<T> howToDisplay, Callbacks.VoidT<T> onSelection, bool canPause = false)
        {
            this.contents = contents.Contents != null ? new List<T>(contents.Contents) : new List<T>();
            this.currentSelection = contents.DefaultIndex;
            this.positiveDirection = positiveDirection;
            this.selectInputStack = selectInputStack;
            this.directionInputStack = directionInputStack;
            this.howToDisplay = howToDisplay;
            this.onSelection = onSelection;
            this.canPause = canPause;

            selectCommand = canPause ? new ExecuteCommandPausable(DoSelection) : new ExecuteCommand(DoSelection);
            directionalCommand = canPause ? new ExecuteWithArgsPausable<float>(2, ChangeSelection) : new ExecuteWithArgsCommand<float>(2, ChangeSelection);

            if(this.contents.Count > 0)
                this.howToDisplay(this.contents[currentSelection]);
        }

        public void ReplaceContents(List<T> contents, int defaultIndex)
        {
            this.contents = new List<T>(contents);
            this.currentSelection = defaultIndex;
            // Unlike Initialize, this draws without checking for an empty list, so contents must
            // have an item at defaultIndex.
            howToDisplay(this.contents[currentSelection]);
        }

        ~DirectionalArraySelector()
        {
            Dispose();
        }

        public void Dispose()
        {
            // A selector never initialized has no input to give back (the finalizer still runs for it).
            if (hasBeenDisposed == false && selectInputStack != null)
            {
                DisableInput();
                hasBeenDisposed = true;
            }
        }

        public void EnableInput()
        {
            selectInputStack.Add(selectCommand);
            directionInputStack.Add(directionalCommand);
            hasSelectionBeenMade = false;
            if (contents.Count > 0)
                howToDisplay(contents[currentSelection]);
        }

        public void DisableInput()
        {
            selectInputStack.Remove(selectCommand);
            directionInputStack.Remove(directionalCommand);
        }

        protected virtual void ChangeSelection(params float[] input)
        {
            // input[0] is used as the vertical axis and input[1] as the horizontal one.
            Vector2 stickDirection = new Vector2(input[1], input[0]);
            float angle = Math.Abs(Vector2.Angle(stickDirection, positiveDirection));
            // Moves forward only for a stick within 30 degrees of positiveDirection, longer than
            // 0.5, and not already on the last item; the mirrored branch needs over 150 degrees
            // and moves back.
            if (angle < 30f && currentSelection < contents.Count - 1 && stickDirection.magnitude > 0.5f)
            {
                // Hold timing: a zero timer steps at once; after more than 0.6 seconds held it
                // steps again and subtracts 0.1. At 60 frames per second that gives a step on the
                // first frame, one just after 0.6 seconds, then one roughly every 0.1 seconds.
                if (timeSinceSelectionChange == 0f)
                {
                    ++currentSelection;
                }
                else if (timeSinceSelectionChange > timeUntilRepeatAllowed_c)
                {
                    ++currentSelection;
                    timeSinceSelectionChange -= 0.1f;
                }

                timeSinceSelectionChange += (canPause ? time.Time.deltaTime : time.Time.deltaTimeNoPause);
                howToDisplay(contents[currentSelection]);
            }
            else if (angle > 150f && currentSelection > 0 && stickDirection.magnitude > 0.5f)
            {
                if (timeSinceSelectionChange == 0f)
                {
                    --currentSelection;
                }
                else if (timeSinceSelectionChange > timeUntilRepeatAllowed_c)
                {
                    --currentSelection;
                    timeSinceSelectionChange -= 0.1f;
                }
                timeSinceSelectionChange += (canPause ? time.Time.deltaTime : time.Time.deltaTimeNoPause);
                howToDisplay(contents[currentSelection]);
            }
            else
            {
                // Reached also when the stick is neutral or when the end of the list blocks
                // movement, so holding against an end keeps the timer at zero.
                timeSinceSelectionChange = 0f;
            }
        }

        protected virtual void DoSelection()
        {
            if(hasSelectionBeenMade)
                return;

            onSelection(contents[currentSelection]);
            hasSelectionBeenMade = true;

            // After a confirm the commands leave the stacks and further confirms are ignored;
            // EnableInput re-adds them and allows another selection.
            DisableInput();
        }
    }
}
