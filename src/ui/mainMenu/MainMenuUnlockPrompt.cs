/*
 * Decides whether to show the minigame unlock prompt and records that it was seen.
 * ShouldDisplayPrompt is true only when the seen flag is missing or not exactly 1 and all fourteen
 * listed completion flags equal 1; a missing completion flag compares false. Initialize hides the
 * prompt and hooks the base display and dismiss conditions. DestroyNow sets the seen flag to 1 and
 * requests a save, so later checks return false.
 */
using UnityEngine;

namespace ui.mainMenu
{
	public class MainMenuUnlockPrompt : TutorialPrompt_Base
	{
		public const string hasSeenUnlockFlag_c = "HasSeenMinigameUnlock";

		public static bool ShouldDisplayPrompt(shared.Save currentSave)
		{
			double? hasSeenUnlock = currentSave.TryGetFlag(hasSeenUnlockFlag_c);
			return (hasSeenUnlock == null || hasSeenUnlock.Value != 1) &&
				currentSave.TryGetFlag("CompletedMinigame_FishBowl") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_Blasteroids") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_Lootenanny") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_Lumbersmack") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_QueasyBake") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_BelowTheBelt") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_BalloonBrouhaha_alt") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_BobsledRun") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_ZapBalloons") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_Smartography") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_Snowman") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_CountOnIt") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_MindGames") == 1 &&
				currentSave.TryGetFlag("CompletedMinigame_Dreams") == 1;
		}

		public void Initialize(player.PlayerProfile controllingPlayer)
		{
			this.controllingPlayer = controllingPlayer;
			myCanvasGroup.alpha = 0;
			hasInitialized = true;

			conditionToDisplay = DisplayCondition;
			conditionToDismiss = DismissCondition;
		}

		protected override void DestroyNow()
		{
			base.DestroyNow();

			core.Game.Instance.Save.SetFlag(hasSeenUnlockFlag_c, 1);

			core.Game.Instance.Save.RequestSave();
		}
	}
}
