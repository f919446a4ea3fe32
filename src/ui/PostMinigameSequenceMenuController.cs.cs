/*
 * Drives the results screen after each minigame in a sequence of turns. It fills per-player rows
 * from the saved default board, then awards 3, 2 and 1 points to ranks 1 to 3 with popup text.
 * Finally it opens either the normal navigation menu or, once the turn count is used up, a winner
 * menu. Initialize runs first and decides which mode applies; the base intro chain later calls
 * DisplayResults, whose coroutine updates saved scores, re-offsets the rows and triggers the menu
 * animation. When that animation's alerter fires, EnableMenu hands input to the menu, and
 * MakeDecision reports the next scene.
 */
using audio;
using core;
using minigame;
using player;
using shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace ui
{
	public class PostMinigameSequenceMenuController : PostMinigame_MenuController
	{
		[SerializeField]
		private AudioPlayer sfxTextAppear;
		[SerializeField]
		private AudioPlayer sfxTextDestroy;
		[SerializeField, Tooltip("When the allotted minigame count has expired, the leading player(s) will win. (Just make 4 here instead of initializing dynamically, for convenience.")]
		private AudioPlayer[] sfxVoices;


		/// <summary>
		/// Rank per player index, with 1 as best; several indices may hold the same rank, and each
		/// of them is awarded that rank's points.
		/// </summary>
		IList<int> rankings;
		[SerializeField]
		private TextPlus turnsLeftOutput;

		[SerializeField, Tooltip("On all game ends except the final one, this menu is displayed for navigation.")]
		private IntegerMenu normalMenu;
		[SerializeField, Tooltip("After the final \"turn,\" this \"menu\" celebrates the winner(s).")]
		private IntegerMenu winnerMenu;
		[SerializeField]
		private TextPlus winnerNameOutput;
		/// <summary>
		/// Set by Initialize when the turn limit is reached; it switches both the results coroutine
		/// and MakeDecision into winner mode.
		/// </summary>
		private bool isShowingWinners = false;
		/// <summary>
		/// Stays null until SetWinnersString runs, which happens only in winner mode, so
		/// EnableMenu's null check tells whether to play winner voices.
		/// </summary>
		private List<PlayerProfile> winnersIfAny;

		public override void Initialize(IList<int> rankings, IList<PlayerProfile> currentPlayerProfiles, Callbacks.VoidT<MinigameController.NextSceneState> onDecisionMade) {
			base.Initialize(rankings, currentPlayerProfiles, onDecisionMade);
			this.rankings = rankings;

			var boardPlayers = core.Game.Instance.Save.saveData.GetDefaultBoard().Players;
			for(int i = 0; i < currentPlayerProfiles.Count; i++) {
				playerIcons[i].Initialize(currentPlayerProfiles[i]);
				playerBackgrounds[i].material = currentPlayerProfiles[i].PlayerUIBG;
				playerScoreOutputs[i].text = boardPlayers[i].Score.ToString("#00");
				playerDraftOutputs[i].IsMasculine = currentPlayerProfiles[i].IsMasculine;
				// The rank is appended to the text, e.g. rank 2 gives "OrdinalRankColored2".
				playerDraftOutputs[i].text = "OrdinalRankColored" + rankings[i];
			}

			var turnTotal = core.Game.Instance.Save.saveData.GetDefaultBoard().TurnTotal;
			var currentTurn = core.Game.Instance.Save.saveData.GetDefaultBoard().CurrentTurn;
			// With a positive turn total the remaining turns are written as two digits, e.g. total
			// 10 and current turn 7 give "03"; a total of zero or less leaves this text untouched
			// and always selects the normal menu below.
			if(turnTotal > 0)
				turnsLeftOutput.text = (turnTotal - currentTurn).ToString("00") + " LeftOrRemaining";
			if(turnTotal <= 0 || currentTurn < turnTotal) {
				normalMenu.gameObject.SetActive(true);
				winnerMenu.gameObject.SetActive(false);
			} else {
				normalMenu.gameObject.SetActive(false);
				winnerMenu.gameObject.SetActive(true);
				// Replacing the base menu fields means base EnableMenu initializes the winner menu
				// and its child options instead of the inspector-assigned results menu.
				this.resultsMenu = winnerMenu;
				this.resultsMenuOptions = winnerMenu.GetComponentsInChildren<SelectableBase>();
				isShowingWinners = true;
			}
		}

		private void SetWinnersString(IList<PlayerProfile> currentPlayerProfiles) {
			var winnerString = new StringBuilder();
			winnerString.Append("WinnerPrefix");
			winnersIfAny = new List<PlayerProfile>();

			// Starting at -1 lets any non-negative score become the best; every player matching
			// the best is a winner, so a tie yields several winners.
			var scoreBest = -1;
			var players = core.Game.Instance.Save.saveData.GetDefaultBoard().Players;
			for(var p = 0; p < players.Count; p++)
				if(players[p].Score > scoreBest)
					scoreBest = players[p].Score;

			for(var p = 0; p < currentPlayerProfiles.Count; p++) {
				if(players[p].Score == scoreBest) {
					// The separator goes between names, never before the first one.
					if(winnersIfAny.Count > 0) {
						winnerString.Append("WinnerBetween");
					}
					winnersIfAny.Add(currentPlayerProfiles[p]);
					// Each winner's name is wrapped in a rich-text color tag built from the hex of
					// the lighter primary color.
					winnerString.AppendFormat("<color=#{1}>{0}</color>", currentPlayerProfiles[p].CharacterName, ((Color32)currentPlayerProfiles[p].GetPrimaryColorLighter()).ToHex());
				}
			}

			winnerString.Append(winnersIfAny.Count > 1 ? "WinnerSuffixPlural" : "WinnerSuffixSingular");
			this.winnerNameOutput.text = winnerString.ToString();
		}

		protected override void DisplayResults()
		{
			this.StartCoroutine(DoDisplayResults());
		}

		private IEnumerator DoDisplayResults()
		{
			// Ranks 1 to 3 score 4 minus rank, so first gets 3, second 2 and third 1; rank 4 is
			// never visited and gains nothing.
			for(var r = 1; r <= 3; r++) {
				var relativeScore = 4 - r;
				var didAnythingHappen = false;
				for(var d = 0; d < this.rankings.Count; d++) {
					if(this.rankings[d] != r) continue;
					didAnythingHappen = true;
					// The lambda runs later, and d is a single loop variable, so the index and
					// score are copied here to keep each popup tied to its own player.
					var index = d;
					var indexScore = relativeScore;

					// The score is saved and shown only when the popup finishes, about 1.4 s later
					// (1.2 s wait plus a 0.2 s slide), so popups of successive ranks overlap.
					this.ShowTextAt("OrdinalPointsColored" + r, this.playerScoreOutputs[d].GetComponent<RectTransform>(), () => {
						var boardPlayers = core.Game.Instance.Save.saveData.GetDefaultBoard().Players;
						var playerScoreData = boardPlayers[index];
						playerScoreData.Score += indexScore;

						OffsetPlayersByScore();

						this.playerScoreOutputs[index].text = playerScoreData.Score.ToString("00");
						// A random 0 to 0.1 s delay staggers the destroy sounds of popups that
						// finish together.
						StartCoroutine(shared.Coroutines.DoIn(core.Random.Range(0f, 0.1f), () => sfxTextDestroy.Play()));
					});
					sfxTextAppear.Play();
				}
				// The pause is added only when someone held this rank, so an empty rank adds no
				// delay.
				if(didAnythingHappen) yield return new WaitForSeconds(0.8f);
			}

			yield return new WaitForSeconds(0.9f);    // Delay for burst sound to throttle down.
			if(isShowingWinners)
				SetWinnersString(currentPlayerProfiles);
			// Registering as observer lets the base Alert call EnableMenu once the slide-in
			// animation's alerter fires.
			this.resultsMenuIntroAnimator.SetTrigger("Display");
			this.resultsMenuIntroEndAlerter.AddObserver(this);
		}

		/// <summary>
		/// The popup starts 150 units right inside the score text, waits 1.2 s, then slides to 20
		/// units over 0.2 s; only on completion is the callback run and the popup destroyed.
		/// </summary>
		private void ShowTextAt(string text, RectTransform parent, Callbacks.Void onDestroy)
		{
			var popoutText = TextPopOutThenFade.Factory.CreateUI(parent, new Vector3(150f, 0f, 0f), Vector3.zero, 100f, text);
			this.StartCoroutine(shared.Coroutines.DoIn(1.2f, () => {
				this.StartCoroutine(shared.Coroutines.LerpUIPosition(popoutText.GetComponent<RectTransform>(), new Vector2(20f, 0f), duration: 0.2f, lerpFunction: CoroutineLerps.Quadratic,
					onComplete: () => {
						if(null != onDestroy) onDestroy();
						Destroy(popoutText.gameObject);
					})
				);
			}));
		}

		protected override void EnableMenu()
		{
			base.EnableMenu();
			if(winnersIfAny != null)
				PlayWinnerVoices();
		}
		/// <summary>
		/// Plays one voice per winner from the sfxVoices slot with the same index, so the array
		/// needs at least as many entries as there are winners; each player gets its event path
		/// from the character name and is re-initialized before playing.
		/// </summary>
		private void PlayWinnerVoices()
		{
			for(var w = 0; w < winnersIfAny.Count; w++) {
				this.sfxVoices[w].AudioEventPath = "event:/Voice/" + winnersIfAny[w].CharacterName;
				this.sfxVoices[w].Initialize();
				this.sfxVoices[w].SetParameter("Voice Index", 3f);
				this.sfxVoices[w].Play();
			}
		}

		/// <summary>
		/// In winner mode the chosen option is ignored: the board is marked as having no further
		/// minigame sequence and decision 2 is forwarded every time.
		/// </summary>
		protected override void MakeDecision(int decision, int unused) {
			if(false == isShowingWinners)
				base.MakeDecision(decision, unused);
			else {
				core.Game.Instance.Save.saveData.GetDefaultBoard().SetNoMoreMinigameSequenceState();
				base.MakeDecision(2, unused);
			}
		}
	}
}
