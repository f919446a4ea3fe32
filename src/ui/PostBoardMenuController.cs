/*
 * Shows the end-of-board results: each player's score, monster cards and background. It then
 * scores completed monsters before showing the rest. Initialize wires each player's UI so that
 * score changes update both the saved player data and the label. DisplayResults moves completed
 * monsters from each player's Monsters list into ScoredMonsters in the save, then plays a timed
 * sequence ending in onSequenceComplete.
 */
using board;
using board.monster;
using core;
using player;
using shared;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
	public class PostBoardMenuController : Post_MenuController
	{
		[Tooltip("Since we want the normal monster card displays, just use a PlayerUIRegion.")]
		[SerializeField]
		private PlayerUIRegion[] playerUIs;

		private Callbacks.Void onSequenceComplete;

		private short playersLeft;

		[SerializeField]
		private audio.AudioPlayer sfxMonsterScore;

		[SerializeField]
		private audio.AudioPlayer sfxMinusPoint;

		public void Initialize(IList<PlayerProfile> currentPlayerProfiles, Callbacks.Void onSequenceComplete)
		{
			SetBlur();

			this.onSequenceComplete = onSequenceComplete;
			List<PlayerData> playerData = Game.Instance.Save.saveData.GetDefaultBoard ().Players;

			for(int i = 0; i < currentPlayerProfiles.Count; ++i)
			{
				playerIcons[i].Initialize(currentPlayerProfiles[i]);

				// Each player gets a new material built from the shared one, so setting the (4,1)
				// texture scale does not touch the shared asset.
				var playerBG = new Material(currentPlayerProfiles[i].PlayerUIBG);
				playerBG.SetTextureScale("_MainTex", new Vector2(4, 1));
				playerBackgrounds[i].material = playerBG;
				// The "#00" format pads to two digits: 7 shows "07", 123 shows "123".
				playerScoreOutputs[i].text = playerData[i].Score.ToString("#00");

				playerUIs[i].Initialize(currentPlayerProfiles[i], playerData[i]);
				playerUIs[i].DisableRankDisplay();
				// A per-iteration copy, so each score callback changes its own player rather than
				// the final loop value.
				int index = i;
				playerUIs[i].SetPlayerScoreCallback(delegate(int s)
				{
					playerData[index].Score += s;
					playerScoreOutputs[index].text = playerData[index].Score.ToString("#00");
				});

				// Must resize monsters...
				var monstosities = playerUIs[i].GetComponentsInChildren<MonsterDisplay>();
				// Every monster display in the player's UI is set to the non-condensed state.
				foreach(var monstosity in monstosities)
				{
					monstosity.AnimateCondenseState(false);
				}
			}
		}

		protected override void DisplayResults()
		{
			var monstersToBeScored = new List<MonsterDisplay>();
			var monstersToSubtractScoreFrom = new List<MonsterDisplay>();
			for(int i = 0; i < playerUIs.Length; ++i)
			{
				var monsterDisplays = playerUIs[i].GetComponentsInChildren<MonsterDisplay>();
				// Walks backwards so RemoveAt(j) does not shift entries not yet visited; removing
				// j=2 and then j=0 keeps both indices valid. This assumes the child displays are
				// in the same order as the saved Monsters list.
				for(int j = monsterDisplays.Length - 1; j >= 0; --j)
				{
					var monstro = monsterDisplays[j];
					if(monstro.HasCompleted())
					{
						monstersToBeScored.Add(monstro);
						Game.Instance.Save.saveData.GetDefaultBoard().Players[i].Monsters.RemoveAt(j);
						Game.Instance.Save.saveData.GetDefaultBoard().Players[i].ScoredMonsters.Add(monstro.myMonster.NameAndPath);
					}
					else
					{
						monstersToSubtractScoreFrom.Add(monstro);
					}
				}
			}

			// The sequence runs in order: 0.4 s pause, completed monsters (4.5 s), the score
			// offset, 0.5 s pause, incomplete monsters (3.5 s), and after 0.4 s the completion
			// callback.
			this.StartCoroutineSequence(new IEnumerator[]
			{
				Coroutines.DoIn(0.4f, delegate{}),
				DisplayMonsterGroup(monstersToBeScored, 4.5f, sfxMonsterScore),
				Coroutines.DoIn(0f, OffsetPlayersByScore),
				Coroutines.DoIn(0.5f, delegate{}),
				DisplayMonsterGroup(monstersToSubtractScoreFrom, 3.5f, sfxMinusPoint),
				Coroutines.DoIn(0.4f, onSequenceComplete)
			});
		}

		private System.Collections.IEnumerator DisplayMonsterGroup(IList<MonsterDisplay> monsterList, float displayTime, audio.AudioPlayer sfxToPlay)
		{
			// The animations start even for an empty list. An empty list then ends at once, with
			// no sound and no wait.
			for(int i = 0; i < monsterList.Count; ++i)
			{
				monsterList[i].RunTurnEndAnimation();
			}

			if(monsterList.Count == 0)
			{
				yield break;
			}

			sfxToPlay.PlayIfNotAlready();
			yield return new WaitForSeconds(displayTime);
		}
	}
}
