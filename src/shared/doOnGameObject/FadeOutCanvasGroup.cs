/*
 * Fades a CanvasGroup's alpha linearly from 1 to 0 over duration. It does this by registering a
 * per-update callback with the game's updater and unregistering that callback when the fade ends.
 */
using core;
using time;
using UnityEngine;

namespace shared.doOnGameObject
{
public class FadeOutCanvasGroup : IDoOnGameObject
{
    private float duration;
    /// <summary>
    /// Set only in the constructor, so the countdown belongs to the instance rather than to each
    /// object it is applied to.
    /// </summary>
    private float timeLeft;

    private CanvasGroup canvasGroup;

    public FadeOutCanvasGroup(float duration)
    {
        this.duration = duration;
        timeLeft = duration;
    }

    public void DoOnGameObject(GameObject go)
    {
        canvasGroup = go.GetComponent<CanvasGroup>();

        Game.Instance.Updater.RegisterForUpdate(OnUpdate);
    }

    private void OnUpdate(float dt)
    {
        // A missing or destroyed CanvasGroup ends the fade immediately.
        if (canvasGroup == null)
        {
            Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
            return;
        }

        timeLeft -= dt;

        // For example, with duration 2 and dt 0.5, the first update gives 1.5 / 2 = 0.75. A
        // duration of 0 finishes on the first update with alpha 0.
        canvasGroup.alpha = timeLeft / duration;

        if (timeLeft <= 0)
        {
            // Clamp to 0, just in case it went negative
            canvasGroup.alpha = 0;
            Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
        }
    }
}
}
