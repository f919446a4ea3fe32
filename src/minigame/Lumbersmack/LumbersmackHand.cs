/*
 * Holds the log the hand is currently touching and, on a smack, asks that log to split and score
 * itself, then adds the points to the player's shared score box.
 */
using UnityEngine;
using System;
using core;

namespace minigame.Lumbersmack
{
public class LumbersmackHand : shared.CollisionBehaviour
{
    private Box<double> score;
    private Callbacks.Void onScore;

    [SerializeField]
    private audio.AudioPlayer sfxSmack;

    private LumbersmackLog currentLog;

    public void Initialize(Box<double> score, Callbacks.Void onScore)
    {
        this.score = score;
        this.onScore = onScore;
    }

    /// <summary>
    /// A smack only counts while a log is in contact and the log agrees to split. Zero points are
    /// still added, but only positive points trigger onScore. Clearing currentLog stops a second
    /// smack on the same log.
    /// </summary>
    public void DoSmack()
    {
        if (currentLog != null)
        {
            if (currentLog.OnCollisionWithHand(transform.position.x))
            {
                var points = currentLog.DisplayScoreFor(transform.position);
                score.Value += points;
                if (points > 0) onScore();
                currentLog = null;
                sfxSmack.Play();
            }
        }
    }

    protected override void HandleCollisionEnter(GameObject other)
    {
        var l = other.GetComponent<LumbersmackLog>();
        if (l != null)
        {
            currentLog = l;
        }
    }

    protected override void HandleCollisionExit(GameObject other)
    {
        var l = other.GetComponent<LumbersmackLog>();
        // A log is released only if it is the one being held, so an older log leaving does not
        // drop a newer one.
        if (l != null && currentLog != null && currentLog.Equals(l))
        {
            currentLog = null;
        }
    }
}
}
