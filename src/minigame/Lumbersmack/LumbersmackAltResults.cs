/*
 * Shows the end-of-round panel: every player's recorded time appears at once, then the panel fades
 * in. After a pause, each player gets up to 50 points by how close they came to the target, shown
 * with a floating +N popup. The panel then fades out and calls the supplied completion callback,
 * which the controller uses to start the next round.
 */
using minigame.common;
using shared;
using System;
using System.Collections.Generic;
using ui;
using static ui.TextPopOutThenFade;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.Lumbersmack
{
    public class LumbersmackAltResults : MonoBehaviour
    {
        [SerializeField] private CanvasGroup myCanvasGroup;
        [SerializeField, Tooltip("In player order")] private Text[] playerTimeOutputs;
        [SerializeField, Tooltip("In player order. Spawn in log objects to represent the player's score.")] private Transform[] logContainers;

        public void ScoreAndDisplayPlayerTimes(Scorer scorer, float targetTime, List<float> playerTimes, core.Callbacks.Void onComplete)
        {
            DisplayPlayerTimes(scorer, targetTime, playerTimes);
            // Runs in order: fade in over .7s, wait 1.4s and score, hold 2.4s, then fade out over
            // .7s and call onComplete.
            this.StartCoroutineSequence(
                Coroutines.LerpCanvasAlpha(myCanvasGroup, 1, true, .7f), 
                Coroutines.DoIn(1.4f, () => ScorePlayerTimes(scorer, targetTime, playerTimes)),
                Coroutines.DoIn(2.4f, null),
                Coroutines.LerpCanvasAlpha(myCanvasGroup, 0, true, .7f, onComplete)
            );
        }

        #region Private
        private void DisplayPlayerTimes(Scorer scorer, float targetTime, List<float> playerTimes)
        {
            for (int i = 0; i < playerTimes.Count; ++i)
            {
                // Formats, for example, 4.62 as 04.62s.
                playerTimeOutputs[i].text = playerTimes[i].ToString("00.00s");
            }
        }
        private void ScorePlayerTimes(Scorer scorer, float targetTime, List<float> playerTimes)
        {
            const float scoreWindow = .5f; // Seconds
            for (int i = 0; i < playerTimes.Count; ++i)
            {
                // Each 0.01s off the target costs 1 point: a target of 4.5 and a time of 4.62 give
                // 50 - 12 = 38, and being 0.5s or more off gives 0 after the clamp.
                int cupcakesEarned = 50 - Mathf.RoundToInt(Mathf.Abs(targetTime - playerTimes[i]) * (50 / scoreWindow));
                if (cupcakesEarned < 0)
                {
                    cupcakesEarned = 0;
                }
                // Scores are looked up by list position, so the list order must match the player
                // indices used when the scores were created.
                scorer.GetScore(i).Value += cupcakesEarned;
                Factory.CreateUI(playerTimeOutputs[i].GetComponent<RectTransform>(), Vector3.right * 50, Vector3.right, 2.2f, "+" + cupcakesEarned, new Factory.ColorNumberWithinRange(cupcakesEarned, 0, 50, Color.white, Color.yellow), new Factory.ApplyDrag(10));
            }
        }
        #endregion
    }
}
