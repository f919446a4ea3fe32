/*
 * Builds and plays the end-of-board results scene from the saved default board's player data.
 * Initialize ranks the players, places each one's model, scored monsters and standings row, then
 * calls PrepareGraphs to fill the graph panels. RunSequence then reveals the players from fourth
 * place to first, flashes to the postcard view, and slides the standings, graphs and instructions
 * into place. Only after that sequence ends are the menu player's A-button and stick commands
 * registered. Those commands let the stick cycle the graphs and the A button fade back to the main
 * menu; both commands are removed on exit or on the button press.
 */
#region Using Directives

using System.Collections.Generic;
using core;
using System.Linq;
using core.command;
using shared.initialize;
using UnityEngine;
using UnityEngine.UI;
using board.monster;
using shared;
using ui;
using audio;
using player;
using Random = core.Random;

#endregion

namespace board {

	public class BoardEndController : SceneEntryPoint {

		#region Private Fields

		/// <summary>
		/// Profiles in the order given to Initialize; profile index values stored in PlayerData
		/// select entries here.
		/// </summary>
		IList<PlayerProfile> players;

		/// <summary>
		/// One saved PlayerData per profile, in the saved board's order; PrepareGraphs pairs
		/// playerData[i] with players[i].
		/// </summary>
		List<PlayerData> playerData = new List<PlayerData>();
		/// <summary>
		/// The same PlayerData sorted best first, so index 0 is the winner; per-rank serialized
		/// arrays are indexed by this position.
		/// </summary>
		IList<PlayerData> playersRanked;

		ICommand<float> directionInputCommand;
		ICommand returnToMenuCommand;

		/// <summary>
		/// Last horizontal input that moved the graph selection, or 0 once the stick returns inside
		/// the 0.5 dead zone.
		/// </summary>
		float prevHorizInput;

		const string monsterPrefabPath_c = "Board/End/Monster";

		[SerializeField] Camera prePostcardCamera;
		[SerializeField] Camera postPostcardCamera;
		[SerializeField, Tooltip("postPostcardCamera will lerp to this position after the transition.")] Transform postPostcardTargetPos;
		[SerializeField, Tooltip("A screen overlay for a brief fade to white, like a camera flash.")] CanvasGroup screenOverlay;
		[SerializeField, Tooltip("After the camera transition, the prePostcardCamera will render to this.")] RenderTexture postcardContents;
		[SerializeField, Tooltip("These get disabled at the start and reenabled to display all of a player's stuff.")] Transform[] playerContainers;
		[SerializeField, Tooltip("Expected in order from 1st to 4th (as are the other serialized things).")] AddGameObjectForPlayerIndex[] playerModelContainers;
		[SerializeField, Tooltip("These aren't actually expected to collide with anything; I just want their Bounds for convenience.")] Collider[] playerMonsterContainers;
		[SerializeField, Tooltip("I was just disabling the player containers, but that messes with some of the animations, so these will obscure each player instead until the right time. Order same as playerContainers.")] RectTransform[] curtains;
		[SerializeField, Tooltip("Rank abbreviations are gendered in some languages. 1st-4th.")] TextPlus[] playerOrdinalRankTexts;
		[SerializeField] GameObject prePostcardGround;
		[SerializeField, Tooltip("Let's disable these once they aren't needed.")] Light[] lightsToDisableOnTransition;
		[SerializeField, Tooltip("We need a fun background for the postcard. Choose one of these to randomly enable.")] GameObject[] possiblePostcardBackgrounds;

		[SerializeField] Image[] standingsPlayerBackgrounds;
		[SerializeField] TextPlus[] standingsPlayerScores;
		[SerializeField] TextPlus[] standingsPlayerRanks;

		[SerializeField, Tooltip("This contains all of the graph containers.")] RectTransform graphsMainContainer;
		[SerializeField, Tooltip("Contains the popup noting what inputs are available.")] RectTransform instructionsContainer;

		[SerializeField, Tooltip("All of the graph container objects in order. These will be en/disabled as the graphs are cycled.")] 
		GameObject[] graphContainers;
		/// <summary>
		/// Index into graphContainers of the graph being shown; starts at 0, so the first graph is
		/// visible first.
		/// </summary>
		int currentGraphIndex;
		[SerializeField, Tooltip("The container for the \"Score By Turn #\" line graph. Used for getting dimensions of the graph.")] RectTransform scoreOverTimeContainer;
		[SerializeField, Tooltip("A base object for a line graph, which should itself be usable for a player.")] LineRenderer scoreOverTimeBase;
		[SerializeField, Tooltip("A vertical line nested under a layout group. Duplicating this under its parent should provide subticks for the turn count at different points.")]
		RectTransform scoreOverTimeTickBase;
		[SerializeField] Text scoreOverTimeTurnCount;
		[SerializeField] Text scoreOverTimeScoreOutput;
		[SerializeField, Tooltip("Filled images for minigame rankings. As P1-1st, P1-2nd, P1-3rd, P2-1st, P2-2nd...")] Image[] minigameRanksBarFills;
		[SerializeField, Tooltip("Text outputs in player order for minigames rankings.")] TextPlus[] minigameRanksTextOutputs;
		[SerializeField, Tooltip("In player order, containers in which to render the monsters that were scored.")] GridLayoutGroup[] monstersScoredDisplays;
		[SerializeField, Tooltip("A container for the displays of locations and how many times each player visited them.")] GridLayoutGroup visitedLocationsContainer;

		[SerializeField] AudioPlayer musVictoryTheme;
		[SerializeField] AudioPlayer sfxSpotlightOn;
		[SerializeField] AudioPlayer sfxPhotograph;
		[SerializeField, Tooltip("In order of player index (though it shouldn't matter).")] AudioPlayer[] sfxStandingSlides;
		[SerializeField] AudioPlayer sfxGraphsSlide;
		[SerializeField] AudioPlayer sfxInstructionsSlide;

		#endregion

		public override void OnSceneEnter() {

			// Runs the base scene entry before Initialize, which reads the current players from
			// Game.Instance.
			base.OnSceneEnter();

			Initialize(Game.Instance.CurrentPlayers);
		}

		public override void OnSceneExit() {

			// Unregisters the input commands so they can't fire after the scene has gone; they may
			// already have been removed by OnButtonInput.
			Game.Instance.MenuPlayer.OnAButtonHit.Remove(returnToMenuCommand);
			Game.Instance.MenuPlayer.SendVertAndHorizInput.Remove(directionInputCommand);

			base.OnSceneExit();
		}

		void Initialize(IList<PlayerProfile> players) {

			this.players = players;

			// Prepare data.
			for(int i = 0; i < players.Count; i++) {
				// Data is read from the saved default board's Players list, one entry per profile
				// index.
				PlayerData pd = Game.Instance.Save.saveData.GetDefaultBoard().Players[i];
				playerData.Add(pd);
			}

			playersRanked = new List<PlayerData>(playerData);
			// Ranks by score, then by first-place minigame finishes, then by monsters scored. For
			// example, two players tied at 30 points with 4 and 2 wins put the 4-win player first.
			playersRanked = playersRanked.OrderByDescending(pd => pd.Score)
				.ThenByDescending(pd => pd.CountMinigameRanks[0])
				.ThenByDescending(pd => pd.ScoredMonsters.Count)
				.ToList();

			returnToMenuCommand = new ExecuteCommand(OnButtonInput);
			// OnDirectionInput reads index 1 of the arguments it receives as the horizontal axis.
			directionInputCommand = new ExecuteWithArgsCommand<float>(2, OnDirectionInput);

			// GET TO WORK.
			for(int i = 0; i < playersRanked.Count; i++) {

				// i is the rank slot (0 = first place) used for the podium arrays, while
				// profileIndex picks the profile and the standings row, which are ordered by
				// player.
				PlayerData pd = playersRanked[i];
				int profileIndex = pd.PlayerIndex;

				PlayerProfile p = players[profileIndex];

				// Player model.
				playerModelContainers[i].Initialize(p);

				// Beyond it are a bunch of monsters.
				List<Vector2> monsterPoints = BSPGenerator.GetRandomPoints(pd.ScoredMonsters.Count, Vector2.one * 0.05f,
					new Vector2(playerMonsterContainers[i].bounds.min.x, playerMonsterContainers[i].bounds.min.z), new Vector2(playerMonsterContainers[i].bounds.max.x, playerMonsterContainers[i].bounds.max.z));
				// Points are sorted by their z coordinate and monsters by height multiplier, then
				// paired by index, so the shortest monsters take the lowest-z points.
				monsterPoints = monsterPoints.OrderBy(mp => mp.y).ToList();
				List<MonsterInstanceData.IconTuple> scoredMonsters = pd.ScoredMonsters.OrderBy(m => MonsterData.GetMonster(m.Name).HeightMultiplier).ToList();
				for(int j = 0; j < scoredMonsters.Count(); j++) {
					MonsterData monsterData = MonsterData.GetMonster(scoredMonsters[j].Name);
					float monsterScale = monsterData.HeightMultiplier;
					GameObject monsterObj = ResourceLoader.Instantiate(monsterPrefabPath_c, true, playerMonsterContainers[i].transform);
					// The y position is lowered by the monster's height pivot, so a pivot of 0.2
					// puts the object at y 0.8.
					monsterObj.transform.position = new Vector3(monsterPoints[j].x, 1f - monsterData.HeightPivot, monsterPoints[j].y);
					RawImage monsterDisplay = monsterObj.GetComponentInChildren<RawImage>();
					monsterDisplay.texture = ResourceLoader.Get<Texture2D>(scoredMonsters[j].IconResourcesPath + "Happy");
					// The image pivot is only moved when a height pivot is set; otherwise the
					// prefab's pivot stays.
					if(monsterData.HeightPivot != 0)
						monsterDisplay.GetComponent<RectTransform>().SetPivot(new Vector2(0.5f, monsterData.HeightPivot));
					// Scale is the height multiplier times a random 0.9 to 1.1 factor; a
					// multiplier of 1.5 gives 1.35 to 1.65.
					monsterDisplay.transform.localScale = monsterDisplay.transform.localScale.MultiplyBy(monsterData.HeightMultiplier * Vector3.one * Random.Range(0.9f, 1.1f));
					// About half the monsters are mirrored by negating the x scale, which varies
					// which way they face.
					if(Random.Bool())
						monsterDisplay.transform.localScale = monsterDisplay.transform.localScale.MultiplyBy(-1, 1, 1);
				}

				// Standings.
				IInitializeWithPlayerProfile[] initializeWithProfiles = standingsPlayerBackgrounds[profileIndex].transform.parent.GetComponentsInChildren<IInitializeWithPlayerProfile>();
				// Every component in the standings row that takes a profile is initialized with
				// this player's profile.
				for(int j = 0; j < initializeWithProfiles.Length; j++)
					initializeWithProfiles[j].Initialize(p);
				standingsPlayerBackgrounds[profileIndex].material = p.PlayerUIBG;
				// The "#00" format pads to at least two digits: 7 shows as "07" and 123 stays
				// "123".
				standingsPlayerScores[profileIndex].text = pd.Score.ToString("#00");
				standingsPlayerRanks[profileIndex].IsMasculine = p.IsMasculine;
				// The text is a key with the 1-based rank appended, such as "OrdinalRankColored2";
				// IsMasculine is set first so the gendered form is chosen.
				standingsPlayerRanks[profileIndex].text = "OrdinalRankColored" + (i + 1);

				// The row is pushed 400 units right here, and StepSequence_PostContents slides it
				// back by -400.
				standingsPlayerBackgrounds[profileIndex].transform.parent.GetComponent<RectTransform>().anchoredPosition = standingsPlayerBackgrounds[profileIndex].transform.parent.GetComponent<RectTransform>().anchoredPosition.AddTo(400, 0);

				// Player faces.
				playerContainers[i].GetComponentInChildren<PlayerFaceAnimator>().Initialize();
				playerOrdinalRankTexts[i].IsMasculine = p.IsMasculine;
				// First place uses its own "FirstPlace" key instead of the numbered ordinal key.
				playerOrdinalRankTexts[i].text = i == 0 ? "FirstPlace" : "OrdinalRankColored" + (i + 1);
				AudioPlayer voice = playerContainers[i].GetComponentInChildren<AudioPlayer>();
				// The voice event is chosen from the character name and must be set before
				// Initialize is called.
				voice.AudioEventPath = "event:/Voice/" + p.CharacterName;
				voice.Initialize();
			}

			PrepareGraphs();

			// The instructions popup is moved 300 down and slid back up at the end of
			// StepSequence_PostContents.
			instructionsContainer.anchoredPosition = instructionsContainer.anchoredPosition.AddTo(0, -300);

			// The postcard camera stays off until StepSequence_SwitchPostcard turns it on.
			postPostcardCamera.enabled = false;

			// The sequence starts last, after every podium, standings and graph object has been
			// built.
			RunSequence();
		}

		void PrepareGraphs() {

			// Score by turn graph.
			int turnTotal = Game.Instance.Save.saveData.GetDefaultBoard().TurnTotal;
			// The highest final score across all players sets the graph's vertical scale, so the
			// leader's line reaches the top.
			int scoreMax = playerData.Select(pd => pd.Score).Max();

			// Example: a 360-wide container over 20 turns gives 18 units per turn.
			float widthScale = scoreOverTimeContainer.rect.width / turnTotal;
			float heightScale = scoreOverTimeContainer.rect.height / scoreMax;

			for(int i = 0; i < playerData.Count; i++) {
				// The first player reuses the base line, and every other player gets a clone under
				// the same parent.
				LineRenderer lineRenderer = i == 0 ?
					scoreOverTimeBase
					: ResourceLoader.Clone(scoreOverTimeBase.gameObject, scoreOverTimeBase.transform.parent, false, null).GetComponentOrThrow<LineRenderer>();
				lineRenderer.gameObject.name = "LineP" + (i + 1);
				// One point more than the turn count is used; the loop below fills points 1
				// onward, with point j at turn j and the score stored at j - 1, and leaves point 0
				// unset.
				lineRenderer.numPositions = playerData[i].ScoreByTurn.Count + 1;
				// The line is recolored with players[i]'s color, which relies on playerData and
				// players sharing an order.
				lineRenderer.material = lineRenderer.material.GetRecoloredWhole(players[i].GetPrimaryColor());
				for(int j = 1; j <= playerData[i].ScoreByTurn.Count; j++)
					lineRenderer.SetPosition(j, new Vector3(j * widthScale, playerData[i].ScoreByTurn[j - 1] * heightScale, 0));
			}

			// Score output next to the graph.
			scoreOverTimeScoreOutput.text = scoreMax.ToString("#00");
			// TheWordTurns follows the turn number in the label text.
			scoreOverTimeTurnCount.text = $"{turnTotal} TheWordTurns";

			// Subticks for the turn count at different points.
			int ticksToCreate =
				turnTotal % 9 == 0 ? 9
				: turnTotal % 8 == 0 ? 8
				: turnTotal % 7 == 0 ? 7
				: turnTotal % 6 == 0 ? 6
				: turnTotal % 5 == 0 ? 5
				: 4; // Fine, we'll accept a little decimal.
			// One fewer clone than the tick count is made, since the base tick already counts as
			// one.
			for(int i = 0; i < ticksToCreate - 1; i++)
				ResourceLoader.Clone(scoreOverTimeTickBase.gameObject, scoreOverTimeTickBase.parent, false, null);

			// And now, the minigames.
			// Filled images will go P1-1st, P1-2nd, P1-3rd, P2-1st, etc. Just nested too deep for UV Animation.
			for(int i = 0; i < playerData.Count; i++) {
				// The list holds counts of finishes by place; indices 0 to 3 are read here, with
				// the first three used for bars.
				List<int> countMinigameRanks = playerData[i].CountMinigameRanks;
				int minigameCount = countMinigameRanks.Sum();
				int thisPlayersMinigameCount = 0;
				// Fills are cumulative and layered. For example, counts [2,1,1,0] over 4 games
				// give fills of 0.5, 0.75 and 1.0 for first, second and third.
				for(int j = 0; j < 3; j++) {
					thisPlayersMinigameCount += countMinigameRanks[j];
					minigameRanksBarFills[j + (i * 3)].fillAmount = (float)thisPlayersMinigameCount / minigameCount;
				}
				// Shows all four place counts as two-digit numbers, each in its own color,
				// separated by slashes.
				minigameRanksTextOutputs[i].text = $"<color=#FFE100FF>{countMinigameRanks[0].ToString("00")}</color>/<color=#BDBDBDFF>{countMinigameRanks[1].ToString("00")}</color>/<color=#D6AD87FF>{countMinigameRanks[2].ToString("00")}</color>/<color=#89C1B2FF>{countMinigameRanks[3].ToString("00")}</color>";
			}

			// Monsters scored.
			// Size is all set in the layout.
			for(int i = 0; i < playerData.Count; i++) {
				GridLayoutGroup grid = monstersScoredDisplays[i];
				int count = playerData[i].ScoredMonsters.Count;
				// Icon size shrinks as the count grows, so that up to 20 icons get 18.25, up to 35
				// get 14.25 and more get 11.5.
				grid.cellSize = count <= 20 ? new Vector2(18.25f, 18.25f)
					: count <= 35 ? new Vector2(14.25f, 14.25f)
					: new Vector2(11.5f, 11.5f);
				for(int j = 0; j < playerData[i].ScoredMonsters.Count; j++) {
					GameObject m = ResourceLoader.Instantiate("Board/Location/MonsterMiniIcon", true, grid.transform);
					m.GetComponent<Image>().color = players[i].GetPrimaryColorLighter();
					m.GetComponentInChildren<RawImage>().texture = ResourceLoader.Get<Texture2D>(playerData[i].ScoredMonsters[j].IconResourcesPath + "Mini");
				}
			}

			// Besides all of that, here's your typical trivia.
			Dictionary<string, int>[] locationVisits = new Dictionary<string, int>[playerData.Count];
			for(int i = 0; i < playerData.Count; i++)
				locationVisits[i] = playerData[i].VisitedLocations.GetCounts();

			// The selected board's stored layout is loaded from a YAML resource to get its
			// location names.
			BoardStored board = YamlHandler.LoadYamlResource<BoardStored>("Board/BoardStored/" + Game.Instance.Save.saveData.GetDefaultBoard().SelectedBoard);
			IEnumerable<string> locationNames = board.LocationNames.Select(ln => ln.Name);
			// Locations are sorted by their text from TextByLanguage.Get, so the order follows the
			// displayed language.
			locationNames = locationNames.OrderBy(TextByLanguage.Get);
			foreach(string locationName in locationNames) {
				GameObject locationEntry = ResourceLoader.Instantiate("Board/End/LocationsVisited_entry", true, visitedLocationsContainer.transform);
				locationEntry.GetComponent<BoardEndVisitedLocationEntry>().Initialize(locationName, locationVisits);
			}

			// Only the graph at currentGraphIndex is left active.
			for(int i = 0; i < graphContainers.Length; i++) {
				graphContainers[i].SetActive(i == currentGraphIndex);
			}

			// The graphs panel is moved 400 down and slid back up in StepSequence_PostContents.
			graphsMainContainer.anchoredPosition = graphsMainContainer.anchoredPosition.AddTo(0, -400);
		}

		protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles) {
			// At least one human input.
			List<PlayerProfile> playerProfileList = playerProfiles.ToList();
			// Scans from the last profile back to the first and stops at any human. If index 0 is
			// reached with none found, profile 0 is given human input, so with four computer
			// players the first one becomes human. An empty list does nothing.
			for(int i = playerProfileList.Count - 1; i >= 0; i--) {
				if(playerProfileList[i].inputSourceType == PlayerProfile.PlayerType.Human)
					break;
				else if(i == 0)
					playerProfileList[i].SetInputSource(new input.InputSourceHuman(playerProfileList[i].rewiredPlayer), PlayerProfile.PlayerType.Human);
			}
		}

		/// <summary>
		/// The array order is the reveal order: after a half-second pause, ranks 3 to 0 show fourth
		/// place through first, then come the postcard switch and the results panels.
		/// </summary>
		void RunSequence() {
			// This is gonna be v e r y involved.
			this.StartCoroutineSequence(new System.Collections.IEnumerator[] {
				Coroutines.DoIn(0.5f, null),
				StepSequence_PrePostcard(3),
				StepSequence_PrePostcard(2),
				StepSequence_PrePostcard(1),
				StepSequence_PrePostcard(0),
				StepSequence_SwitchPostcard(),
				StepSequence_PostContents()
			});
		}

		System.Collections.IEnumerator StepSequence_PrePostcard(int index) {

			// Even the bronze player gets the full pan to their serenity. Just different on whether we lerp on to the next place.

			yield return new WaitForSeconds(0.4f);

			// Hiding the curtain reveals this rank's podium.
			curtains[index].gameObject.SetActive(false);

			// The winner gets the victory animation, second place a minor defeat, and third and
			// fourth the full defeat.
			playerModelContainers[index].GetComponentInChildren<Animator>().SetBool(index == 0 ? "IsVictorious" : index == 1 ? "IsDefeatedMinor" : "IsDefeated", true);
			sfxSpotlightOn.Play();

			AudioPlayer voice = playerContainers[index].GetComponentInChildren<AudioPlayer>();
			// The voice index parameter is 3 for the winner and 2 for everyone else.
			voice.SetParameter("Voice Index", index == 0 ? 3 : 2);
			voice.GetComponentInChildren<AudioPlayer>().Play();

			// The winner's reveal lasts 3.3 seconds with music starting after 1 second, while
			// others last 2.9 seconds.
			if(index == 0) {
				yield return new WaitForSeconds(1f);
				musVictoryTheme.Play();
				yield return new WaitForSeconds(2.3f);
			}
			else {
				yield return new WaitForSeconds(2.9f);
			}

			// Slightly pull the camera back.
			if(index > 0) {
				yield return Coroutines.LerpPosition(prePostcardCamera.transform, prePostcardCamera.transform.position.AddTo(0, 0, 50), true, 1.2f);
			}
		}

		System.Collections.IEnumerator StepSequence_SwitchPostcard() {

			// The full white overlay hides the lighting, background and partner pose changes made
			// in the same frame.
			screenOverlay.alpha = 1f;
			for(int i = 0; i < lightsToDisableOnTransition.Length; i++)
				lightsToDisableOnTransition[i].enabled = false;
			possiblePostcardBackgrounds[Random.Range(0, possiblePostcardBackgrounds.Length)].SetActive(true);

			sfxPhotograph.Play();

			// A partner pose, if any, is set up while the screen is white.
			CheckForPartner();
			
			yield return new WaitForSeconds(0.1f);

			// From here the first camera draws into the postcard texture with a solid clear, and
			// the second camera shows the result.
			prePostcardCamera.clearFlags = CameraClearFlags.SolidColor;
			prePostcardCamera.targetTexture = postcardContents;
			prePostcardGround.SetActive(false);
			postPostcardCamera.enabled = true;

			yield return Coroutines.LerpCanvasAlpha(screenOverlay, 0, true, 0.2f);

			yield return new WaitForSeconds(1.7f);

			// Rotation runs in parallel while the position lerp is awaited; both take 1.4 seconds,
			// so they finish together.
			StartCoroutine(Coroutines.LerpRotation(postPostcardCamera.transform, postPostcardTargetPos.rotation, true, 1.4f, false, CoroutineLerps.Linear));
			yield return Coroutines.LerpPosition(postPostcardCamera.transform, postPostcardTargetPos.position, true, 1.4f);
		}

		System.Collections.IEnumerator StepSequence_PostContents() {
			// Rows slide in 0.15 seconds apart in ranked order, each moving -400 to undo the
			// offset from Initialize.
			for(int i = 0; i < players.Count; i++) {
				StartCoroutine(Coroutines.LerpUIPosition(standingsPlayerBackgrounds[playersRanked[i].PlayerIndex].transform.parent.GetComponent<RectTransform>(), new Vector2(-400, 0), true, true, 0.8f));
				sfxStandingSlides[playersRanked[i].PlayerIndex].Play();
				yield return new WaitForSeconds(0.15f);
			}

			sfxGraphsSlide.Play();
			yield return Coroutines.LerpUIPosition(graphsMainContainer, new Vector2(0, 400), true, true, 1.2f);

			sfxInstructionsSlide.Play();
			yield return Coroutines.LerpUIPosition(instructionsContainer, new Vector2(0, 300), true, true, 1.2f, CoroutineLerps.Linear);
			// Input is only registered once every panel is in place, so neither graph cycling nor
			// leaving can happen mid-sequence.
			Game.Instance.MenuPlayer.OnAButtonHit.Add(returnToMenuCommand);
			Game.Instance.MenuPlayer.SendVertAndHorizInput.Add(directionInputCommand);
		}

		void CheckForPartner() {
			// The first-ranked player's partner is compared with the second-ranked player's
			// character.
			string partnerChar = players[playersRanked[0].PlayerIndex].Partner;
			string firstChar = playersRanked[1].Character;
			if(partnerChar.Equals(firstChar)) {
				Animator modelAnim = playerModelContainers[0].GetComponentInChildren<Animator>();
				Animator partnerModelAnim = playerModelContainers[1].GetComponentInChildren<Animator>();
				// The second model's parent moves under the first-place container while keeping
				// its local transform, and both models get the partner trigger.
				partnerModelAnim.transform.parent.SetParent(playerModelContainers[0].transform, false);
				modelAnim.SetTrigger("VictoryPartner");
				partnerModelAnim.SetTrigger("VictoryPartner");

				Projector modelBlobProj = modelAnim.transform.parent.GetComponentInChildren<Projector>();
				SpineTag modelSpine = modelAnim.GetComponentInChildren<SpineTag>();
				// Each blob shadow projector is reparented to its model's spine and zeroed there,
				// so it follows the spine during the animation.
				modelBlobProj.transform.SetParent(modelSpine.transform, true);
				modelBlobProj.transform.localPosition = Vector3.zero;

				Projector partnerModelBlobProj = partnerModelAnim.transform.parent.GetComponentInChildren<Projector>();
				SpineTag partnerSpine = partnerModelAnim.GetComponentInChildren<SpineTag>();
				partnerModelBlobProj.transform.SetParent(partnerSpine.transform, true);
				partnerModelBlobProj.transform.localPosition = Vector3.zero;
			}
		}

		void OnDirectionInput(params float[] inputs) {
			float horiz = inputs[1];
			// Inside the 0.5 dead zone the last direction is cleared, so the next push counts
			// again.
			if(Mathf.Abs(horiz) < 0.5f)
				prevHorizInput = 0;

			// Hackish.
			if(Mathf.Abs(horiz) < 0.5f || (horiz > 0 && prevHorizInput > 0) || (horiz < 0 && prevHorizInput < 0))
				return;

			// The index wraps around: with 3 graphs, going left from 0 gives 2 and going right
			// from 2 gives 0.
			currentGraphIndex += horiz > 0 ? 1 : -1;
			if(currentGraphIndex < 0) {
				currentGraphIndex = graphContainers.Length - 1;
			}
			if(currentGraphIndex >= graphContainers.Length) {
				currentGraphIndex = 0;
			}

			for(int i = 0; i < graphContainers.Length; i++) {
				graphContainers[i].SetActive(i == currentGraphIndex);
				Game.Instance.Messenger.SendMessage("Play Menu SFX Highlight");
			}

			// The direction is remembered so that holding the stick doesn't repeat the move.
			prevHorizInput = horiz;
		}

		void OnButtonInput() {

			// Both commands are removed first, so that a second press can't start another fade.
			Game.Instance.MenuPlayer.OnAButtonHit.Remove(returnToMenuCommand);
			Game.Instance.MenuPlayer.SendVertAndHorizInput.Remove(directionInputCommand);

			GameObject fade = ResourceLoader.Instantiate("Shared/SceneTransitions/Fade");
			FadeController fc = fade.GetComponentOrThrow<FadeController>();
			// The fade controller runs this callback to return to the main menu scene.
			fc.Initialize(() => {
					Game.Instance.SceneChanger.ReturnToSpecificScene("Scenes/Board/MainMenu");
				}, null);
			fc.StartFade();

			musVictoryTheme.Stop(false, 0.75f);

			Game.Instance.Messenger.SendMessage("Play Menu SFX Select");
		}
	}
}
