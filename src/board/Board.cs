using System;
using UnityEngine;
using UnityEngine.UI;
using shared;
using shared.initialize;
using ui;
using core;
using System.Collections.Generic;
using audio;
using player;
using System.Linq;
using input;
using input.ai;
using minigame;
using minigame.common;
using UnityEngine.EventSystems;
using Rewired;
using board.monster;

namespace board
{
	/// <summary>
	/// Handles all the interactions with the board.
	/// Acts as an orchestrator for the different minigames.
	/// </summary>
	public class Board : SceneEntryPoint
	{
		//INITIALIZED ON ENTER
		private BoardData boardData;
		public const int numMovesPerTurn_c = 10;
		[SerializeField]
		private Canvas mainCanvas;
		private short playersStillMoving;
		private bool hasCompletedBoardTurn;

		[SerializeField]
		[Tooltip("Player UI regions, in player order.")]
		private List<PlayerUIRegion> playerUiRegions;
		private IList<BoardPlayer> players = new List<BoardPlayer>();
		private IList<BoardAI> playerAIs = new List<BoardAI>(); //either an entry is null (for human player), or its an AI for the player
		[SerializeField]
		private GameObject spacesContainer;
		private SpaceBase[] boardSpaces;
		[SerializeField]
		private RawImage groundImageOutput;
		[SerializeField]
		[Tooltip("This will cycle through all board music randomly, though playback position is preserved between minigames.")]
		private AudioCycleMultiple musicPlayer;

		private List<PlayerData> playersBackup = new List<PlayerData>(); //used to revert player data if game isn't completed
		private AutoLog autolog;
		private GameObject currentTutorialPrompt;
		private BoardInputStack[] inputStacksPerPlayer;
		private IList<int> minigameRankings;
		private const int makeMinigameRankingArbitrarilyHigher_c = 100;

		//UI STUFF
		[SerializeField]
		private Text turnOutput;
		[SerializeField]
		[Tooltip("Starts disabled. Container into which draftable monster cards will be placed.")]
		private HorizontalLayoutGroup draftingMenu;
		private List<SelectableBase> draftableMonsters;
		private List<MonsterInstanceData> draftableMonsterData;
		[SerializeField]
		private Text draftMessageText;
		[SerializeField]
		private Text finalTurnNoticeText;

		//CONSTANTS
		private const string pauseScreenResourcePath_c = "Minigame/Shared/PauseScreen";






		#region Properties
		/// <summary>
		/// True if it's the final turn of the board.
		/// </summary>
		private bool isFinalTurn { get { return boardData.CurrentTurn >= boardData.TurnTotal; } }
		/// <summary>
		/// True if it's the next-to-last turn of the board. Will also be true on final turn.
		/// </summary>
		private bool isPenultimateTurn { get { return boardData.CurrentTurn + 1 >= boardData.TurnTotal; } }
		/// <summary>
		/// True on the third-to-last turn and on every turn after it.
		/// </summary>
		private bool isAntepenultimateTurn
		{ get { return boardData.CurrentTurn + 2 >= boardData.TurnTotal; } }

		public IList<PlayerUIRegion> PlayerUiRegions { get { return new System.Collections.ObjectModel.ReadOnlyCollection<PlayerUIRegion>(playerUiRegions); } }
		public GameObject SpacesContainer { get { return spacesContainer; } }
		/// <summary>
		/// A list of monster data names that shouldn't be drafted alongside other animas.
		/// </summary>
		public List<string> MonstersExcluded { get; set; }
		public RawImage GroundImageOutput { get { return groundImageOutput; } }
		/// <summary>
		/// -1 if no one is currently drafting. Otherwise, the index of the player who is currently drafting.
		/// </summary>
		public int CurrentDraftingPlayer { get; private set; }

		public void ExecuteCommandToStack(int playerIndex, SpaceCommandBase command)
		{
			// A command that reverses the last one is treated as an undo and is not pushed onto
			// the stack.
			if (inputStacksPerPlayer[playerIndex].IsLastCommandUndoneBy(command))
				RequestUndo(playerIndex);
			else inputStacksPerPlayer[playerIndex].Add(command);
		}

		public void RequestUndo(int playerIndex)
		{
			inputStacksPerPlayer[playerIndex].Undo();
		}

		public GameObject GetPlayerObject(int playerIndex)
		{
			return players[playerIndex].PlayerObject;
		}
		public List<MonsterInstanceData> DraftableMonsterData { get { return draftableMonsterData; } }

		/// <summary>
		/// During the board's last few turns, we make it so that players move much faster. This property reports that multiplier.
		/// </summary>
		private float playerMoveMultiplier { get { return isFinalTurn ? 1.5f : (isPenultimateTurn || isAntepenultimateTurn) ? 1.20f : 1.0f; } }
		#endregion

		#region INITIALIZATION
		public override void OnSceneEnter()
		{
			LocationData.LoadLocationData("Board/Location");
			Initialize(Game.Instance.CurrentPlayers);
			base.OnSceneEnter();
		}

		/// <summary>
		/// Adds one entry per profile in order, so playerAIs lines up with player index. A null
		/// entry means a human player.
		/// </summary>
		protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
		{
			//the board hasn't set up any players, so there's nobody to give an input source to
			if (players.Count == 0) return;

			foreach (PlayerProfile playerProfile in playerProfiles)
			{
				if (playerProfile.inputSourceType != PlayerProfile.PlayerType.Human)
				{
					BoardAI ai = new BoardAI(players[playerProfile.PlayerIndex]);
					StateMachine stateMachine = new StateMachine(ai, playerProfile, playerProfile.inputSourceType);
					playerProfile.SetInputSource(stateMachine, playerProfile.inputSourceType, false);
					playerAIs.Add(ai);
					stateMachine.OnMinigameStart();
				}
				else playerAIs.Add(null);
			}
		}

		private void ChangeInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
		{
			//features an ugly special case: if this function gets called before the board has been initialized, it will call itself with no args. we just pretend nothing happened.
			if (updatedPlayers.Length == 0) return;

			foreach (PlayerProfile playerProfile in updatedPlayers)
			{
				//clear the old AI, if there was one - it's no longer controlling the player
				if (playerAIs[playerProfile.PlayerIndex] != null)
				{
					playerAIs[playerProfile.PlayerIndex].Dispose();
					playerAIs[playerProfile.PlayerIndex] = null;
				}

				//set a general input source - then if we settled on AI, we'll need to change it
				if (playerProfile.inputSourceType == PlayerProfile.PlayerType.Human)
					playerProfile.SetInputSource(new InputSourceHuman(playerProfile.rewiredPlayer), PlayerProfile.PlayerType.Human, false);
				else
				{
					//if you're being set as an AI, you need to initialize and start from square one.
					BoardAI ai = new BoardAI(players[playerProfile.PlayerIndex]);
					StateMachine stateMachine = new StateMachine(ai, playerProfile, playerProfile.inputSourceType);
					playerProfile.SetInputSource(stateMachine, playerProfile.inputSourceType, false);
					playerAIs[playerProfile.PlayerIndex] = ai;
					stateMachine.OnMinigameStart();

					//unless you've left the board and gotten some monsters to work with, or you're still waiting on your fellow players,
					//we need to start you working on your first draft.
					if (playersStillMoving == 0 && minigameRankings[playerProfile.PlayerIndex] < makeMinigameRankingArbitrarilyHigher_c)
					{
						// Matches the player DraftNextPlayer would choose, so a cursor is already
						// waiting for this player's selection.
						if (playerProfile.PlayerIndex == ChooseNextDraftPlayer(minigameRankings.Min(), minigameRankings))
							ai.PromptForMonsterDraft(draftableMonsterData, GetNumMoves(playerProfile.PlayerIndex), GetNumMovesLeftInGame());
					}
					//if you've left the board, then you already have way fewer movement choices and need to work off what you've got
					else
					{
						// True while the others are still moving, which means this player is
						// mid-move and should start right away. When false, everyone has stopped
						// and the AI only picks its path.
						ai.ForcePathWithCurrentMonsters(playersStillMoving != 0, GetNumMovesLeftInGame());
						if (playersStillMoving != 0)
							ai.StartMovement();
					}
				}
			}
		}

		/// <summary>
		/// Sets up the board. 
		/// </summary>
		public void Initialize(IList<PlayerProfile> currentPlayers)
		{
			boardData = Game.Instance.Save.saveData.GetDefaultBoard();

			//if we don't have a seed date attached, let's fix that
			if (boardData.Seed < 0)
				boardData.Seed = (int)(System.DateTime.Now.ToFileTimeUtc() % int.MaxValue);
			core.Random.SetSeed(boardData.Seed);

			//this board game is already over. take them to the epilogue!
			if (boardData.IsGameOver())
			{
				Game.Instance.SceneChanger.DoSceneChange("BoardEnd", true);
				return;
			}

			//initializes minigames if they aren't already
			if (boardData.CurrentTurn <= 1 && boardData.Minigames.Count != boardData.TurnTotal)
			{
				boardData.Minigames.Clear();
				boardData.Minigames.AddRange(MinigameSelector.Select(boardData.TurnTotal));
				Game.Instance.Save.SetFlag(musicPlayer.PlaybackFlagTime, -1);
				Game.Instance.Save.SetFlag(musicPlayer.PlaybackFlagSeed, -1);
			}
			//if we ended the last turn in a minigame, this is a shell call to return us there
			if (boardData.IsInMinigame())
			{
				//when we reinstate, we need to fix the cycler because we kind of already started it
				if (boardData.CurrentTurn <= 1)
					musicPlayer.CheckForPlaybackFlag();

				// false keeps the stored seed, so the minigame resumes with the same random
				// sequence.
				ChangeToMinigame(false);
				return;
			}

			BoardStored boardStored = YamlHandler.LoadYamlResource<BoardStored>("Board/BoardStored/" + boardData.SelectedBoard);
			BoardStored.Instantiate(this, boardStored, boardData.CurrentTurn <= 1);
			BoardAI.OnBoardLoad();
			boardSpaces = spacesContainer.GetComponentsInChildren<SpaceBase>();
			minigameRankings = Game.Instance.Save.saveData.GetDefaultBoard().GetMinigameRankings();
			inputStacksPerPlayer = new BoardInputStack[currentPlayers.Count];

			for (int playerIndex = 0; playerIndex < currentPlayers.Count; playerIndex++)
			{
				inputStacksPerPlayer[playerIndex] = new BoardInputStack();
				InitializePlayer(currentPlayers[playerIndex], playerIndex);
			}

			pauseHandler.RegisterForPause(currentPlayers, pauseScreenResourcePath_c,
								new PauseScreenController.InitializeData(() => false/*isRestartDisallowed*/, ChangeInputSourcesMidGame));

			autolog = new AutoLog("Board");

			draftMessageText.text = string.Empty;
			CurrentDraftingPlayer = -1;
			turnOutput.text = string.Format("TheWordTurn {0}/{1}", boardData.CurrentTurn.ToString("00"), boardData.TurnTotal.ToString("00"));
			finalTurnNoticeText.text = isFinalTurn ? "BoardFinalTurn" : (isPenultimateTurn ? "BoardPenultimateTurn" : (isAntepenultimateTurn ? "BoardAntepenultimateTurn" : string.Empty));

			// Turn 0 is a fresh board. AdvanceTurn moves it to turn 1 and goes straight to the
			// first minigame.
			if (boardData.CurrentTurn == 0)
				AdvanceTurn();
			//on the final turn, we skip right into monster drafting - no need to take the player step-by-step since they're absolutely
			//experts at this already with ten full turns behind them
			else if (isFinalTurn)
				StartFinalTurn();
			//prompt your first-ever board players, help them set up their board
			else if (boardData.CurrentTurn == 1)
				AskAboutTutorial();
			//assuming a normal board turn (t2-end), skip the tutorial stuff and just start drafting
			else
				StartDrafting();

			musicPlayer.Initialize();
			musicPlayer.Play(false);
		}

		private void InitializePlayer(PlayerProfile playerProfile, int playerIndex)
		{
			//get your player data
			PlayerData playerData = boardData.Players[playerIndex];
			//instantiate player object and initialize all of its IInitializeWithPlayerProfile's
			GameObject playerObject = ResourceLoader.Instantiate("Board/PlayerObject", true, transform, false);
			IInitializeWithPlayerProfile[] initializables = playerObject.GetComponentsInChildren<IInitializeWithPlayerProfile>();
			for (int i = 0; i < initializables.Length; i++)
				initializables[i].Initialize(playerProfile);
			//regular IInitializeMyself's next
			IInitializeMyself[] noninitializables = playerObject.GetComponentsInChildren<IInitializeMyself>();
			for (int i = 0; i < noninitializables.Length; i++)
				noninitializables[i].Initialize();
			//set UI region and data for display
			PlayerUiRegions[playerIndex].Initialize(playerProfile, boardData.Players[playerIndex], minigameRankings[playerIndex]);
			//position player object at saved space
			int currentSpaceIndex = playerData.CurrentSpace;
			// First() throws if no space has the saved index.
			playerObject.transform.position = boardSpaces.Where(bs => bs.SpaceIndex == currentSpaceIndex).First().transform.position;
			SpaceBase space = boardSpaces.Where(bs => bs.SpaceIndex == currentSpaceIndex).First();
			//initialize player entry within the UI, create the player class to house all this player data
			players.Add(new BoardPlayer(playerProfile, playerData, playerObject, PlayerUiRegions[playerIndex], space));

			//to revert board data if it isn't completed
			playersBackup.Add(playerData.Clone());
		}
		#endregion

		#region DESTRUCTION
		/// <summary>
		/// End the game and go home.
		/// </summary>
		public void OnDestroy()
		{
			for (int playerIndex = 0; playerIndex < players.Count;playerIndex++)
				players[playerIndex].Dispose();
			//delete the board, you're quitting prematurely
			if (!hasCompletedBoardTurn)
			{
				for (int playerIndex = 0; playerIndex < players.Count; playerIndex++)
					players[playerIndex].PlayerData.RevertToClone(playersBackup[playerIndex]);
				Game.Instance.Save.RequestSave();
			}
		}
		#endregion

		#region TUTORAIL STUFF
		private void AskAboutTutorial()
		{
			//get the highest ranked player from minigames to ask about the tutorial
			BoardPlayer rankLeadPlayer = null;
			// A copy, because AI entries are overwritten while searching.
			IList<int> tempMinigameRankings = new List<int>(minigameRankings.ToArray());
			for (int i = 0; i < players.Count; i++)
			{
				// Walks players in draft order. AIs are skipped by setting their rank to
				// int.MaxValue in the copy, so the saved rankings are left alone.
				int nextDraftingPlayerIndex = ChooseNextDraftPlayer(tempMinigameRankings.Min(), tempMinigameRankings);
				BoardPlayer nextPlayer = this.players[nextDraftingPlayerIndex];
				if (nextPlayer.PlayerProfile.inputSourceType == PlayerProfile.PlayerType.Human)
				{
					rankLeadPlayer = nextPlayer;
					break;
				}
				else tempMinigameRankings[nextDraftingPlayerIndex] = int.MaxValue;
			}
			//this doesn't even matter, there are NO HUMANS
			if (rankLeadPlayer == null)
			{
				StartDrafting();
				return;
			}

			pauseHandler.SuspendPause(true);

			// Defaults the cursor to "Yes" until the HasPlayedBoardBefore flag is set to nonzero,
			// which StartFinalTurn does.
			bool flagValue = (!Game.Instance.Save.saveData.Flags.ContainsKey("HasPlayedBoardBefore") || Game.Instance.Save.saveData.Flags["HasPlayedBoardBefore"] == 0);
			currentTutorialPrompt = ResourceLoader.Instantiate("Board/UI/BoardInstructionsPrompt", false);
			SelectableBase defaultSelection = currentTutorialPrompt.transform.FindChild(flagValue ? "Canvas/Container/Yes" : "Canvas/Container/No").GetComponent<SelectableBase>();
			MenuCursor promptCursor = currentTutorialPrompt.GetComponentInChildren<MenuCursor>();
			promptCursor.GetComponentInChildren<RawImage>().texture = ResourceLoader.Get<Texture2D>(rankLeadPlayer.PlayerProfile.ResourcesPath + "/Icons/Hand" + rankLeadPlayer.PlayerProfile.CharacterName + "_point", true);
			promptCursor.gameObject.SetActive(false);
			// The cursor is hidden and only started after 0.6 seconds.
			StartCoroutine(Coroutines.DoIn(.6f, delegate {
				promptCursor.Initialize(rankLeadPlayer.PlayerProfile, AskAboutTutorial_GetResponse, defaultSelection);
				promptCursor.gameObject.SetActive(true);
			}));
		}
		
		private void AskAboutTutorial_GetResponse(MenuCursor cursor, SelectableBase selectedElement)
		{
			Destroy(currentTutorialPrompt);
			currentTutorialPrompt = null;
			// Drafting starts whatever the answer is. The tutorial prompts then layer over it.
			StartDrafting();
			pauseHandler.SuspendPause(false);
			if (selectedElement.name.Equals("Yes"))
			{
				Game.Instance.Save.SetFlag("IsInTutorial", 1);
				StepTutorial("Board/UI/BoardInstructions_0", cursor.playerIndex);
			}
		}

		private void StepTutorial(string nextPrompt, int controllingPlayerIndex)
		{
			if (string.IsNullOrEmpty(nextPrompt))
				return;
			currentTutorialPrompt = ResourceLoader.Instantiate(nextPrompt, false);
			// Only the first page ("_0") disallows going back.
			bool canReturn = !nextPrompt.EndsWith("_0");
			currentTutorialPrompt.GetComponent<BoardTutorialPrompt_Base>().Initialize(players[controllingPlayerIndex], s=>StepTutorial(s, controllingPlayerIndex), pauseHandler, canReturn);
		}

		#endregion

		#region DRAFTING
		private void StartDrafting()
		{
			//drafting has 4 steps
			//1. Show drafting menu
			draftingMenu.gameObject.SetActive(true);

			//2. Prepare monsters
			int numMonstersToDraft = players.Count + 1;
			IEnumerable<int> playerScores = players.Select(p => p.PlayerData.Score);
			//if an Anima is a little behind, give them Unicoon
			int tempUnicoonPlayerIndex = -1;
			// Ranks are 1-based, so this walks ranks 1..players.Count. It picks the best-ranked
			// player whose monster slots are not full.
			for (int i = 1; i <= players.Count; i++)//yeah, this is an iterator bound of 1 to length. just shut up already. also, oyu can never get unicoon if some idiot fills up all draft slots before this.
			{
				int draftingIndex = ChooseNextDraftPlayer(i, minigameRankings);
				// No player holds this rank, for example after a tie, so the next rank is checked.
				if (draftingIndex < 0) continue;
				BoardPlayer curPlayer = this.players[draftingIndex];
				if (curPlayer.PlayerData.Monsters.Count < boardData.MonsterMax)
				{
					tempUnicoonPlayerIndex = draftingIndex;
					break;
				}
			}
			// Unicoon is offered only when the chosen player trails the top score by 9 or more,
			// has none yet, and is not an Easy or Medium AI.
			bool hasUnicoon = tempUnicoonPlayerIndex >= 0 && playerScores.Max() - players[tempUnicoonPlayerIndex].PlayerData.Score >= 9 //you are behind the leader by at least 9 points
							&& players[tempUnicoonPlayerIndex].PlayerData.Monsters.Where(mon=>mon.DataName.Equals("Unicoon")).Count() == 0 //you don't already have one (for the love of god)
							&& players[tempUnicoonPlayerIndex].PlayerData.InputType != PlayerProfile.PlayerType.AI_Easy //only one anima has AI_Hard, and they will always be well into the lead on turn 3 (beginning).
							&& players[tempUnicoonPlayerIndex].PlayerData.InputType != PlayerProfile.PlayerType.AI_Medium;



			draftableMonsterData = MonsterData.GetRandomMonsters(numMonstersToDraft, MonstersExcluded, hasUnicoon);

			draftableMonsters = new List<SelectableBase>();
			for (int monster = 0; monster < draftableMonsterData.Count; monster++)
			{
				GameObject monsterDisplay = ResourceLoader.Instantiate("Monster/shared/MonsterDisplay", true, draftingMenu.transform, false);
				monsterDisplay.GetComponent<MonsterDisplay>().Initialize(draftableMonsterData[monster], false);
				draftableMonsters.Add(monsterDisplay.AddComponent<SelectableNull>());
			}

			//i mean definitely. this dinosaur is definitely prepared for this monumental event.
			SelectableBase.NeighborSelectablesInSequence(draftableMonsters.ToArray(), Vector2.right);

			//3. Draft starting with player ranked 2 to last
			CurrentDraftingPlayer = ChooseNextDraftPlayer(minigameRankings.Min(), minigameRankings);
			StartCoroutine(Coroutines.DoIn(0.6f, DraftNextPlayer));
		}

		/// <summary>
		/// Start asking for monsters to draft, with the player on the bottom of the rankings who has not drafted yet.
		/// If no one can draft any more, end drafting.
		/// </summary>
		private void DraftNextPlayer()
		{
			// Drafted players carry ranks of 100 or more, so Min() is the best rank still waiting
			// to draft. Once it passes players.Count, every player has been handled.
			int bestUnexaminedRank = minigameRankings.Min();
			//4. End drafting if done
			if (bestUnexaminedRank > players.Count)
			{
				//hide the drafting menu and let everyone move
				draftingMenu.transform.parent.gameObject.SetActive(false);
				StartAllPlayerMovements();
			}
			else
			{
				int whoIsDraftingNext = ChooseNextDraftPlayer(bestUnexaminedRank, minigameRankings);
				DraftForPlayer(whoIsDraftingNext);
			}
		}

		/// <summary>
		/// Find the next player who has a minigame ranking equal to the passed in value, break ties with lower board scores.
		/// </summary>
		private int ChooseNextDraftPlayer(int bestUnexaminedRank, IList<int> minigameRankings)
		{
			int whoIsDraftingNext = -1;

			// The loop count comes from the field, but the values read come from the parameter.
			// Both lists must be the same length.
			for (int i = 0; i < this.minigameRankings.Count; i++)
			{
				if (minigameRankings[i] == bestUnexaminedRank)
				{
					// Ties on rank go to the lower board score. An equal score keeps the lower
					// player index. Returns -1 when no player holds that rank.
					if (whoIsDraftingNext == -1 || boardData.Players[i].Score < boardData.Players[whoIsDraftingNext].Score)
					{
						whoIsDraftingNext = i;
					}
				}
			}

			return whoIsDraftingNext;
		}

		/// <summary>
		/// Puts the current player UI region's element in focus, requests a draft.
		/// </summary>
		private void DraftForPlayer(int playerIndex)
		{
			// Brings this player's UI region to the front of its siblings.
			playerUiRegions[playerIndex].transform.parent.SetAsLastSibling();
			CurrentDraftingPlayer = playerIndex;
		
			if(players[playerIndex].CanDraft(boardData))
			{
				draftMessageText.text = string.Format("{0}, DraftMessage", players[playerIndex].PlayerProfile.CharacterName);
				draftMessageText.color = players[playerIndex].PlayerProfile.GetPrimaryColorLighter();
				GameObject menuCursorObject = ResourceLoader.Instantiate("Board/UI/PlayerMenuCursor", true, draftingMenu.transform.parent, false);
				MenuCursor cursor = menuCursorObject.GetComponent<MenuCursor>();
				playerUiRegions[playerIndex].EmphasizeThatItsTheirTurn(true);
				cursor.GetComponentInChildren<PlayerHandAnimator>().Initialize(players[playerIndex].PlayerProfile, PlayerHandAnimator.AnimationState.CanPoint);
				// The cursor starts on the middle card.
				cursor.Initialize(players[playerIndex].PlayerProfile, ReportDraftSelection, draftableMonsters[draftableMonsters.Count / 2], false, null, true);
				if (playerAIs[playerIndex] != null)
					playerAIs[playerIndex].PromptForMonsterDraft(draftableMonsterData, GetNumMoves(playerIndex), GetNumMovesLeftInGame());
			}
			else
			{
				draftMessageText.text = string.Empty;
				string textMessage = string.Format("{0}...CantDraftFullMonsters", players[playerIndex].PlayerData.Character);
				float popDuration = 3.3f;
				ui.TextPopOutThenFade.Factory.CreateUI
				(
					draftingMenu.transform.parent.GetComponent<RectTransform>(),
					Vector3.up * 100f,
					Vector3.zero,
					popDuration,
					textMessage,
					new ui.TextPopOutThenFade.Factory.ITextPopOutThenFadeArgs[] {
									new ui.TextPopOutThenFade.Factory.ScaleForRectTransformParent(5.0f),
									new ui.TextPopOutThenFade.Factory.ApplyDrag(2.0f),
									new ui.TextPopOutThenFade.Factory.ColorText(players[playerIndex].PlayerProfile.GetPrimaryColorLighter()),
									new ui.TextPopOutThenFade.Factory.ChangeFont("Baloo-Regular")
								}
				);
				// Players who cannot draft are skipped after the popup ends, and still get the
				// +100 marker.
				StartCoroutine(Coroutines.DoIn(popDuration, delegate () { EndDraftForPlayer(playerIndex); }));
			}
		}

		private void ReportDraftSelection(MenuCursor cursor, SelectableBase selectedMonster)
		{
			selectedMonster.RemoveFromAndLinkNeighbors();
			// The display list and the data list are kept index-aligned, so both entries are
			// removed at the same index.
			int monsterSelectIndex = draftableMonsters.IndexOf(selectedMonster);
			draftableMonsters.RemoveAt(monsterSelectIndex);
			draftableMonsterData.RemoveAt(monsterSelectIndex);
			MonsterDisplay selectedMonsterDisplay = selectedMonster.gameObject.GetComponentOrThrow<MonsterDisplay>();
			//do something to make this monster "owned" by the player. This means sending it packing to the player profile...and displaying on the player UI board
			players[cursor.playerIndex].AddDraftedMonster(selectedMonsterDisplay.myMonster, selectedMonsterDisplay, delegate() { EndDraftForPlayer(cursor.playerIndex); });
		}

		private void EndDraftForPlayer(int playerIndex)
		{
			// Adding 100 marks this player as done drafting while keeping their real rank
			// recoverable. Min() then moves to the next undrafted rank. Once every rank is over
			// players.Count, DraftNextPlayer ends drafting.
			minigameRankings[playerIndex] += makeMinigameRankingArbitrarilyHigher_c;
			playerUiRegions[playerIndex].DisableRankDisplay();
			DraftNextPlayer();
		}
		#endregion

		#region MOVEMENT
		private void StartAllPlayerMovements()
		{
			MonsterScorer.LoadLocationDataForCurrentBoard(boardSpaces);

			// Bit mask of players still moving, one bit per player index. For 4 players this is
			// 2^4 - 1 = 15 (binary 1111). Turn end waits until every bit is cleared. A short caps
			// this at 15 players.
			playersStillMoving = (short)(System.Math.Pow(2, players.Count) - 1);
			for (int i = 0; i < players.Count; i++)
			{
				// Removes the drafted marker so the rankings are plain ranks again before moves
				// are computed and before ChangeInputSourcesMidGame checks the ranks against 100.
				if (minigameRankings[i] >= makeMinigameRankingArbitrarilyHigher_c) minigameRankings[i] -= makeMinigameRankingArbitrarilyHigher_c;
				StartTurnFor(i, GetNumMoves(i));
			}
		}

		private void StartTurnFor(int playerIndex, int movesLeft)
		{
			int currentSpaceIndex = boardData.Players[playerIndex].CurrentSpace;
			inputStacksPerPlayer[playerIndex].Reset();
			players[playerIndex].OnTurnStart(movesLeft);
			playerUiRegions[playerIndex].EmphasizeThatItsTheirTurn(true);
			if (playerAIs[playerIndex] != null)
				playerAIs[playerIndex].StartMovement();
		}

		private int GetNumMoves(int playerIndex)
		{
			// Both branches give 10. The multiplier and the int cast then make it 10, 12, or 15
			// moves.
			return (int)((minigameRankings[playerIndex] < 2 ? numMovesPerTurn_c : numMovesPerTurn_c) * playerMoveMultiplier);
		}

		private int GetNumMovesLeftInGame()
		{
			// Example: with 10 turns total and the current turn at 9, this is 1*10 + 15 +
			// (int)(1*10*0.2) = 27.
			return (boardData.TurnTotal - boardData.CurrentTurn) * numMovesPerTurn_c + 15 + (int)(Mathf.Clamp(boardData.TurnTotal - boardData.CurrentTurn, 0, 2) * numMovesPerTurn_c * 0.2f);
		}
		#endregion

		private void StartFinalTurn()
		{
			//on the final turn, you basically just draft monsters and go home
			StartDrafting();

			//set a flag - once a board has been played through, the tutorial prompt defaults to "No"
			Game.Instance.Save.SetFlag("HasPlayedBoardBefore", 1);
		}

		/// <summary>
		/// Takes inputsources of a player that are done playing and moves them. If they're AI, turns them off, if they're human, blanks them out.
		/// </summary>
		public void ReportEndPlayerTurn(int playerIndex)
		{
			players[playerIndex].OnTurnEnd();
			// Clears this player's bit. With 4 players and index 2 reporting, 15 & ~4 = 11 (binary
			// 1011). A second report for the same index leaves the mask unchanged. EndTurn runs
			// once, when the last bit clears.
			playersStillMoving = (short)(playersStillMoving & ~(short)Mathf.Pow(2, playerIndex));
			playerUiRegions[playerIndex].EmphasizeThatItsTheirTurn(false);
			if (playersStillMoving == 0) EndTurn();
		}

		private void EndTurn()
		{
			pauseHandler.SuspendPause(true);
			//on this screen, each player can choose to go to a shop, do a monster battle, or do their daily tarot reading
			GameObject postBoardMenuObject = ResourceLoader.Instantiate("Board/UI/PostBoardMenu", true);
			postBoardMenuObject.GetComponent<ui.PostBoardMenuController>().Initialize
			(
				players.Select(p => p.PlayerProfile).ToList(),
				delegate ()
				{
					hasCompletedBoardTurn = true;
					AdvanceTurn();
				}
			);
		}

		private void AdvanceTurn()
		{
			// The turn count goes up before the game-over check, so moving past TurnTotal routes
			// to EndBoard.
			boardData.CurrentTurn++;
			for (int i = 0; i < players.Count; i++)
				players[i].PlayerData.ScoreByTurn.Add(players[i].PlayerData.Score);

			GameObject fade = ResourceLoader.Instantiate("Shared/SceneTransitions/Fade", true);
			FadeController fadeController = fade.GetComponentOrThrow<FadeController>();
			//go to EndBoard if this game is over.
			fadeController.Initialize(boardData.IsGameOver() ? (Callbacks.Void)EndBoard : delegate { ChangeToMinigame(true); }, null);
			fadeController.StartFade();

			musicPlayer.Stop(false);
			autolog.LogScorerScores<int>(boardData.Players.Select(p => p.Score).ToList());
		}

		private void ChangeToMinigame(bool shouldRollNewSeed)
		{
			// A new seed is rolled only on a normal turn advance. Returning into a saved minigame
			// keeps the old one.
			OnEndBeforeSave(shouldRollNewSeed);
			// Saved as "in minigame", so re-entering the board goes straight back to the minigame.
			boardData.SetMinigameState(true);
			Game.Instance.Save.RequestSave();

			string minigameSceneName = MinigameSelector.GetSceneName(boardData.GetCurrentMinigame());
			Game.Instance.SceneChanger.DoSceneChange(minigameSceneName);
		}

		private void EndBoard()
		{
			OnEndBeforeSave(true);
			Game.Instance.Save.RequestSave();

			Game.Instance.Messenger.SendMessage("Board controller ended");
			Game.Instance.SceneChanger.DoSceneChange("BoardEnd");
		}

		private void OnEndBeforeSave(bool shouldRollNewSeed)
		{
			pauseHandler.SuspendPause(false);
			// Only the music component is destroyed.
			Destroy(musicPlayer);
			Game.Instance.Save.SetFlag("IsInTutorial", 0);
			if (shouldRollNewSeed)
			{
				boardData.Seed = core.Random.Range(0, int.MaxValue);
				core.Random.SetSeed(boardData.Seed);
			}
		}

		public override void OnSceneExit()
		{
			base.OnSceneExit();
			Game.Instance.Save.SetFlag("IsInTutorial", 0);
		}
	}
}
