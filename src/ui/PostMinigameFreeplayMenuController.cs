/*
 * Freeplay results screen: after base setup, each player's score label is left blank and the rank
 * shows as a colored ordinal. Score offsetting is skipped, and results are shown through the intro
 * animator instead of a timed sequence.
 */
using core;
using player;
using System.Collections.Generic;

namespace ui
{
	public class PostMinigameFreeplayMenuController : PostMinigame_MenuController
	{
		public override void Initialize(IList<int> rankings, IList<PlayerProfile> currentPlayerProfiles, Callbacks.VoidT<minigame.MinigameController.NextSceneState> onDecisionMade)
		{
			base.Initialize(rankings, currentPlayerProfiles, onDecisionMade);

			var playerData = Game.Instance.Save.saveData.GetDefaultBoard().Players;
			for(int i = 0; i < currentPlayerProfiles.Count; ++i)
			{
				playerIcons[i].Initialize(currentPlayerProfiles[i]);

				playerBackgrounds[i].material = currentPlayerProfiles[i].PlayerUIBG;
				playerScoreOutputs[i].text = string.Empty;
				playerDraftOutputs[i].IsMasculine = currentPlayerProfiles[i].IsMasculine;
				// The rank is appended to the string, so rank 2 gives "OrdinalRankColored2".
				playerDraftOutputs[i].text = "OrdinalRankColored" + rankings[i];
			}
		}

		protected override void OffsetPlayersByScore()
		{
			// Does nothing...
		}

		protected override void DisplayResults()
		{
			// The "Display" trigger starts the intro; this object registers with the intro-end
			// alerter to be notified.
			resultsMenuIntroAnimator.SetTrigger("Display");
			resultsMenuIntroEndAlerter.AddObserver(this);
		}
	}
}
