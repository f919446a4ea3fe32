/*
 * A selector variant that refuses confirmation until the player has stepped to the last item. Each
 * direction input that leaves the selection on the last index sets hasReachedEnd and calls
 * onReachedEnd again, and DoSelection is ignored before that. A one-item list counts as at the end
 * on the first ChangeSelection call.
 */
using core;
using System;
using UnityEngine;

namespace ui
{
    public class DirectionalArraySelector_Force<T> : DirectionalArraySelector<T>
    {
        bool hasReachedEnd;
        Callbacks.Void onReachedEnd;
        
        public void Initialize(Vector2 positiveDirection, core.command.CommandStack selectInputStack, core.command.CommandStack<float> directionInputStack, ContentsList<T> contents, Callbacks.VoidT<T> howToDisplay, Callbacks.VoidT<T> onSelection, Callbacks.Void onReachedEnd, bool canPause)
        {
            Initialize(positiveDirection, selectInputStack, directionInputStack, contents, howToDisplay, onSelection, canPause);
            this.onReachedEnd = onReachedEnd;
        }

        protected override void ChangeSelection(params float[] input)
        {
            base.ChangeSelection(input);
            if(currentSelection >= contents.Count - 1)
            {
                hasReachedEnd = true;
                onReachedEnd();
            }
        }

        protected override void DoSelection()
        {
            if(!hasReachedEnd)
            {
                return;
            }

            base.DoSelection();
        }
    }
}
