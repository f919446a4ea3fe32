/*
 * Base for result screens that animates their intro. SetBlur fades in a camera blur and pushes the
 * player rows 800 units down; the blur's completion runs DropInHeader, which slides the rows back
 * and then calls the subclass's DisplayResults. OffsetPlayersByScore shifts each row sideways by
 * its saved board score.
 */
using System.Collections.Generic;
using System.Linq;
using player;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
	public abstract class Post_MenuController : MonoBehaviour
	{
		[SerializeField]
		protected Animator headerAnimator;
		[SerializeField, Tooltip("A wrapper that should contain all of the player UI.")]
		protected RectTransform playerRegionsContainer;
		[SerializeField]
		protected SetImageForPlayerIndex[] playerIcons;
		[SerializeField]
		protected Image[] playerBackgrounds;
		[SerializeField, Tooltip("These are expected to be inside an immediate parent container.")]
		protected TextPlus[] playerScoreOutputs;

		protected abstract void DisplayResults();

		protected void SetBlur()
		{
			var blur = FindObjectOfType<UnityStandardAssets.ImageEffects.BlurOptimized>();
			// With no blur in the scene the method returns before starting the lerp, so
			// DropInHeader and DisplayResults are not reached through this chain.
			if(blur == null) return;
			blur.enabled = true;
			StartCoroutine(shared.Coroutines.LerpArbitrary(v => blur.blurSize = v, 0f, 10f, duration: 0.6f, lerpFunction: shared.CoroutineLerps.Quadratic, onComplete: DropInHeader));
			playerRegionsContainer.anchoredPosition = playerRegionsContainer.anchoredPosition.AddTo(0, -800);
		}

		protected void DropInHeader()
		{
			// An empty 0.4 s wait precedes the 1.2 s slide back to zero, whose completion calls
			// DisplayResults; the score offset below starts immediately.
			this.StartCoroutineSequence(
				shared.Coroutines.DoIn(0.4f, () => { }),
				shared.Coroutines.LerpUIPosition(playerRegionsContainer, Vector2.zero, duration: 1.2f, lerpFunction: shared.CoroutineLerps.SmoothStep, onComplete: DisplayResults)
			);
			OffsetPlayersByScore();
		}

        protected virtual void OffsetPlayersByScore()
        {
            var boardPlayers = core.Game.Instance.Save.saveData.GetDefaultBoard().Players;
            var scores = new List<int>(boardPlayers.Select(pd => pd.Score));
            // Rows centre on the midpoint of the lowest and highest score with integer halving:
            // scores 2, 5 and 8 give (6 / 2) + 2 = 5, so the player with 8 moves to x = -30 and
            // the one with 2 to x = +30, at 10 units per point.
            var baseX = ((scores.Max() - scores.Min()) / 2) + scores.Min();
            for(int c = 0; c < this.playerBackgrounds.Length; c++) {
                // The row moved is the background's parent; only its x changes and y is kept.
                var pr = this.playerBackgrounds[c].transform.parent.GetComponent<RectTransform>();
                var target = new Vector2(((int)baseX - boardPlayers[c].Score) * 10, pr.anchoredPosition.y);
                this.StartCoroutine(shared.Coroutines.LerpUIPosition(pr, target, duration: 0.2f));
            }
        }
	}
}
