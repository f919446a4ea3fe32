/*
 * Shows minigame results. Initialize stores the 1-based rankings and shows current scores.
 * DoDisplayResults first pops out a first-place label and a +1 score for every player ranked 1,
 * whose score is added when the popup finishes. After 2 s it pops out rank labels for everyone
 * else. It then bumps each player's per-rank count and waits 3.5 s, or 1.5 s if all tied, before
 * calling onSequenceComplete. The rankings, score outputs, draft outputs and saved players are
 * indexed in parallel.
 */
using core;
using shared;
using player;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ui
{	
	public class PostMinigameMenuController : Post_MenuController
	{
		[SerializeField]
		[Tooltip("These are expected to be inside an immediate parent container.")]
		private TextPlus[] playerDraftOutputs;

		private IList<int> rankings;

		private Callbacks.Void onSequenceComplete;

		[SerializeField]
		private audio.AudioPlayer sfxTextAppear1st;

		[SerializeField]
		private audio.AudioPlayer sfxTextAppearRest;

		[SerializeField]
		private audio.AudioPlayer sfxTextDestroy1st;

		[SerializeField]
		private audio.AudioPlayer sfxTextDestroyRest;

		public void Initialize(IList<int> rankings, IList<PlayerProfile> currentPlayerProfiles, Callbacks.Void onSequenceComplete)
		{
			SetBlur();

			this.rankings = rankings;
			this.onSequenceComplete = onSequenceComplete;

			var playerData = Game.Instance.Save.saveData.GetDefaultBoard().Players;
			for(int i = 0; i < currentPlayerProfiles.Count; ++i)
			{
				playerIcons[i].Initialize(currentPlayerProfiles[i]);

				playerBackgrounds[i].material = currentPlayerProfiles[i].PlayerUIBG;
				playerScoreOutputs[i].text = playerData[i].Score.ToString("#00");
				playerDraftOutputs[i].IsMasculine = currentPlayerProfiles[i].IsMasculine;
			}
		}

		protected override void DisplayResults()
		{
			StartCoroutine(DoDisplayResults());
		}

		private IEnumerator DoDisplayResults()
		{
			// Each winner gains this fixed bonus, so tied winners all get +1.
			int scoreBonus = 1;
			// Counted up front so the popup callbacks can choose between sounds.
			int winnerCount = 0;
			for(int i = 0; i < rankings.Count; ++i)
			{
				if(rankings[i] == 1)
				{
					++winnerCount;
				}
			}

			// Do winners first...
			for(int i = 0; i < rankings.Count; ++i)
			{
				if(rankings[i] != 1)
				{
					continue;
				}

				// A per-iteration copy, so each popup changes its own player's label and score.
				int index = i;
				ShowTextAt(
					"OrdinalRankUngendered1",
					playerDraftOutputs[i].GetComponent<RectTransform>(),
					() => 
					{
						playerDraftOutputs[index].text = "OrdinalRankUngendered1";
					},
					playerDraftOutputs[i].IsMasculine
				);
				ShowTextAt(
					"+" + scoreBonus,
					playerScoreOutputs[i].GetComponent<RectTransform>(),
					() => 
					{
						// The score changes only when the popup finishes, about 1.4 s later.
						// OffsetPlayersByScore runs once for each winner.
						var data = Game.Instance.Save.saveData.GetDefaultBoard().Players[index];
						data.Score += scoreBonus;
						OffsetPlayersByScore();
						playerScoreOutputs[index].text = data.Score.ToString("#00");

						// A single winner plays the first-place sound; tied winners play the other
						// one.
						if(winnerCount == 1)
						{
							sfxTextDestroy1st.Play();
						}
						else
						{
							sfxTextDestroyRest.Play();
						}
					},
					playerDraftOutputs[i].IsMasculine
				);

				sfxTextAppear1st.Play();
			}

			yield return new WaitForSeconds(2f);
			bool didEveryoneTieForFirst = true;
			// Then do the rest...
			for(int i = 0; i < rankings.Count; ++i)
			{
				if(rankings[i] == 1)
				{
					continue;
				}

				int index = i;
				ShowTextAt(
					"OrdinalRankUngendered" + rankings[index],
					playerDraftOutputs[i].GetComponent<RectTransform>(),
					() => 
					{
						playerDraftOutputs[index].text = "OrdinalRankUngendered" + rankings[index];
						// Lower-ranked labels also play the first-place sound when three or more
						// players tie for first.
						if(winnerCount >= 3)
						{
							sfxTextDestroy1st.Play();
						}
						else
						{
							sfxTextDestroyRest.Play();
						}
					},
					playerDraftOutputs[i].IsMasculine
				);
				sfxTextAppearRest.Play();

				// Stays true only when no player ranked below first.
				didEveryoneTieForFirst = false;
			}

			// Update the minigames played per rank flags...
			for(int i = 0; i < rankings.Count; ++i)
			{
				PlayerData data = Game.Instance.Save.saveData.GetDefaultBoard().Players[i];
				// Rank r increments slot r-1, so rank 1 counts in slot 0. Every ranking must fall
				// within the array's bounds. These counts change before the waits below, while
				// popups may still be running.
				++data.CountMinigameRanks[rankings[i] - 1];
			}

			if(!didEveryoneTieForFirst)
			{
				yield return new WaitForSeconds(3.5f);
			}
			else
			{
				yield return new WaitForSeconds(1.5f);
			}
			
			if(onSequenceComplete != null)
			{
				onSequenceComplete();
			}
		}

		private void ShowTextAt(string text, RectTransform parent, Callbacks.Void onDestroy, bool isMasculine)
		{
			// Spawns the pop-out text under parent. After 1.2 s it lerps toward (20,0) over 0.2 s,
			// then runs onDestroy and destroys the popup, so each one lasts about 1.4 s.
			var popoutDraft = TextPopOutThenFade.Factory.CreateUI(parent, new Vector3(300f, 0f, 0f), Vector3.zero, 100f, text);
			popoutDraft.GetComponentInChildren<TextPlus>().IsMasculine = isMasculine;
			StartCoroutine(Coroutines.DoIn(1.2f, delegate
			{
				StartCoroutine(Coroutines.LerpUIPosition(popoutDraft.GetComponent<RectTransform>(), new Vector2(20, 0), false, false, 0.2f, CoroutineLerps.Quadratic, delegate
				{
					if(onDestroy != null)
					{
						onDestroy();
					}
					Destroy(popoutDraft.gameObject);
				}));
			}));
		}
	}
}
