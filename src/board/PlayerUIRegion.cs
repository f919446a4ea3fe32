/*
 * Drives one player's panel on the board. Initialize stores the player data, sets the rank text,
 * spawns a display per monster and picks up the scrolling background. Score increases pass through
 * AddToHappinessScore, which forwards each amount to the registered callback. It also queues the
 * amount so LateUpdate can show one combined popup per frame. Drafted monsters join the same
 * display list that RefreshMonsterUi walks.
 */
using UnityEngine;
using System;
using core;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static core.Callbacks;
using board.monster;
using player;
using shared;
using ui;
using UnityEngine.UI;

namespace board {
	public class PlayerUIRegion : MonoBehaviour, IHavePlayerIndex {
		[SerializeField, Tooltip("In index order, the containers in which monster cards will go. These should be empty so that the card from the draft can animate into this position.")]
		private List<MonsterDisplayContainer> monsterCardContainers;
		private List<MonsterDisplay> monsterDisplays;
		public List<MonsterDisplay> MonsterDisplays {
			get { return this.monsterDisplays; }
		}

		[SerializeField, Tooltip("Output of the player's current score, the sum of both the locked in score and the current score for this adventure.")]
		private Text scoreOutput;
		public Text ScoreOutput {
			get { return this.scoreOutput; }
		}
		[SerializeField, Tooltip("Outputs the ordinal number for this player's minigame ranking.")]
		private TextPlus turnOrderOutput;
		private PlayerData myPlayer;
		private UVScroll bgScroll;
		/// <summary>
		/// Must be set through SetPlayerScoreCallback before AddToHappinessScore runs, since that
		/// method invokes it without a null check.
		/// </summary>
		private Callbacks.VInt onPlayerScoreIncrease;
		/// <summary>
		/// Score amounts added since the last LateUpdate; cleared each time a popup is shown.
		/// </summary>
		private List<int> requestedPopups = new List<int>();

		/// <summary>
		/// Reads the stored player data, so it is only usable after Initialize.
		/// </summary>
		public int playerIndex {
			get { return myPlayer.PlayerIndex; }
		}

		public void SetPlayerScoreCallback(Callbacks.VInt onScoreIncrease) {
			onPlayerScoreIncrease = onScoreIncrease;
		}

		public void Initialize(PlayerProfile myPlayerProfile, PlayerData myPlayer, int myPlayerMinigameRank = 0) {
			this.myPlayer = myPlayer;

			turnOrderOutput.IsMasculine = myPlayerProfile.IsMasculine;
			turnOrderOutput.text = string.Format("OrdinalRankUngendered{0}", myPlayerMinigameRank);

			this.monsterDisplays = new List<MonsterDisplay>();

			LoadMonsterUi();

			this.bgScroll = this.GetComponentInChildren<UVScroll>();
			this.bgScroll.SetMaterial(myPlayerProfile.PlayerUIBG);
		}

		private void LoadMonsterUi() {
			// Container i receives monster i, so there must be at least as many containers as
			// monsters.
			for (int i = 0; i < this.myPlayer.Monsters.Count; i++) {
				GameObject monsterGameObj = ResourceLoader.Instantiate("Monster/shared/MonsterDisplay", true, monsterCardContainers[i].transform);
				MonsterDisplay md = monsterGameObj.GetComponent<MonsterDisplay>();
				md.Initialize(this.myPlayer.Monsters[i], true);
				monsterDisplays.Add(md);
				monsterCardContainers[i].LoadMonster(md);
			}
		}

		public void EmphasizeThatItsTheirTurn(bool isItTheirTurn) {
			// Only the background scroll speed marks the active player; a zero velocity stops the
			// scroll.
			this.bgScroll.ScrollVelocity = isItTheirTurn ? new Vector2(-0.2f, 0.05f) : Vector2.zero;
		}

		public void DisableRankDisplay() {
			this.turnOrderOutput.gameObject.SetActive(false);
			this.EmphasizeThatItsTheirTurn(false);
		}

		public void RefreshMonsterUi(Callbacks.Void onComplete, Callbacks.VBool onAmbiguity) {
			// A refresher is built for every display with no completion callback, then the last
			// one is replaced by one carrying onComplete, so only the final refresh reports
			// completion. With no displays nothing starts and onComplete is never called.
			List<IEnumerator> monsterDisplayRefreshers = this.monsterDisplays.Select((md) => { return md.RefreshUi(null, onAmbiguity, this.myPlayer.PlayerIndex); }).ToList();
			if (monsterDisplayRefreshers.Count > 0) {
				monsterDisplayRefreshers[monsterDisplayRefreshers.Count - 1] = this.monsterDisplays[this.monsterDisplays.Count - 1].RefreshUi(onComplete, onAmbiguity, this.myPlayer.PlayerIndex);
				this.StartCoroutineSequence(monsterDisplayRefreshers.ToArray());
			}
		}

		public void AnimateInDraftedMonster(MonsterDisplay monsterDisplay, Callbacks.Void onComplete) {
			// Takes the first container holding no monster; First throws InvalidOperationException
			// if every container is occupied.
			MonsterDisplayContainer container = this.monsterCardContainers.Where((mcc) => { return !mcc.HasMonster; }).First();
			monsterDisplay.transform.SetParent(container.transform);
			this.monsterCardContainers.Add(container);
			this.monsterDisplays.Add(monsterDisplay);
			this.StartCoroutine(container.AnimateMonster(monsterDisplay, onComplete));
		}

		public void AddToHappinessScore(int score) {
			this.onPlayerScoreIncrease(score);
			this.requestedPopups.Add(score);
		}

		public void LateUpdate() {
			if (this.requestedPopups.Count > 0) {
				// Increases queued in one frame are summed into one popup: 3 and -1 give "+2",
				// while -4 gives "-4" because the plus sign is only added to totals of zero or
				// more.
				int totalScore = this.requestedPopups.Sum();
				TextPopOutThenFade.Factory.CreateUI(((PlayerUIRegion) this.GetComponentInParent(typeof(PlayerUIRegion))).ScoreOutput.GetComponent<RectTransform>(), Vector3.zero, Vector3.up, 2.6f, string.Format("{0}{1}", totalScore >= 0 ? "+" : string.Empty, totalScore),
					new TextPopOutThenFade.Factory.ScaleForRectTransformParent(10),
					new TextPopOutThenFade.Factory.ApplyDrag(5),
					new TextPopOutThenFade.Factory.ColorText(Color.yellow));
				this.requestedPopups.Clear();
			}
		}
	}
}
