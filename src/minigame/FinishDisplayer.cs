/*
 * Shows the shared finish text on the given canvas, destroys it after two seconds and then calls
 * the caller's callback, all set up inside the constructor.
 */
using UnityEngine;
using player;
using shared;
using shared.doOnGameObject;
using core;

namespace minigame
{
    public class FinishDisplayer
    {
        const float displayTime_c = 2;

        OnFinishFinished onFinishFinished;

        public FinishDisplayer(OnFinishFinished onFinishFinished, RectTransform parentCanvas)
        {
            GameObject finishObject = ResourceLoader.Instantiate("Minigame/Shared/FinishText", false, parentCanvas, false, null);
            // The helper gets the callback and one destroy step timed at displayTime_c seconds on
            // the new text object.
            new DoThingsAfterTimes(() => { onFinishFinished.Invoke(); }, 
                new DoThingsAfterTimes.ThingToDo(displayTime_c, new DestroyGameObject(), finishObject));
        }

        public delegate void OnFinishFinished();
    }
}
