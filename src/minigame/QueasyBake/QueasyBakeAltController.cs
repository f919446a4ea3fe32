/*
 * Runs a timed grid minigame. It builds a 9×9 grid of cakes, places the players on one of three
 * random start layouts, plays a scripted intro, then starts a 60-second timer. Player moves and
 * cake extinguishing reach the cakes through LandOn and Extinguish, fireballs ignite cakes
 * directly, and each lit cake reports back through IncrementScore, which counts only between start
 * and end. Players and AIs get this controller as a reference for grid queries such as
 * ValidateMove, IsImmediateCakeClear and GetRatioOfNotMyCake. At the end every player and cake is
 * notified, and rankings come from the Scorer.
 */
using System.Collections;
using System.Collections.Generic;
using core;
using player;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.QueasyBake {

/// <summary>
/// Main controller for the alternate QueasyBake minigame.
/// </summary>
public class QueasyBakeAltController : MinigameController {
	const float minigameDuration_c = 60f;
	Scorer scorer;

	[SerializeField] private List<QueasyBakeAltPlayer> players = new List<QueasyBakeAltPlayer>();
	/// <summary>
	/// Indexed as [row][column]. Every lookup rounds a Vector2's y to get the row and its x to get
	/// the column.
	/// </summary>
	List <List <QueasyBakeAltCake>> cakes = new List <List <QueasyBakeAltCake>>();
	//fireballs need no controller innately.

	[SerializeField] private Camera introCamera;
	[SerializeField] private Camera mainCamera;
	[SerializeField] private audio.AudioPlayer sfxIntroShrink;
	[SerializeField] private audio.AudioPlayer introVoice;
	[SerializeField] private audio.AudioPlayer sfxIntroFootstep;
	[SerializeField] private Image screenFadeCover;
	[SerializeField] private AddGameObjectForPlayerIndex introPlayerContainer;
	[SerializeField] private Animator introOvenAnimator;
	[SerializeField] private ParticleSystem particlesOpen;
	[SerializeField] private ParticleSystem particlesClose;

	Material player1OvenMat;//trick the players into thinking it's their oven, don't give it up.

	[SerializeField] private Transform cakesContainer;
	/// <summary>
	/// Side length of the square grid, used both to build the cakes and for every bounds check.
	/// </summary>
	const int cakeGridDim_c = 9;
	/// <summary>
	/// One list per start layout, each indexed by player index.
	/// </summary>
	[SerializeField, Tooltip("Turns out Unity well and truly cannot serialize nested lists, so we need these to be separate.")] List <Vector3> startPositions0;
	[SerializeField, Tooltip("Turns out Unity well and truly cannot serialize nested lists, so we need these to be separate.")] List <Vector3> startPositions1;
	[SerializeField, Tooltip("Turns out Unity well and truly cannot serialize nested lists, so we need these to be separate.")] List <Vector3> startPositions2;

	[SerializeField] private Text timerOutput;
	[SerializeField, Tooltip("Text outputs of scores, in player order.")] List <ui.BoxedValueDisplayer_Double> scoreOutputs;

	protected override void Initialize(IList<PlayerProfile> currentPlayers) {
		base.Initialize(currentPlayers);
		scorer = new Scorer();
		// Picks which of the three start-position lists the players use this round.
		int startLayout = core.Random.Range(0, 3);
		for (int i = 0; i < cakeGridDim_c; i++) {
			cakes.Add(new List <QueasyBakeAltCake>());
			for (int j = 0; j < cakeGridDim_c; j++) {
				GameObject go = shared.ResourceLoader.Instantiate("Minigame/QueasyBake_alt/Cake", true, cakesContainer, false, null);
				// The cake at row i, column j sits at world (j, 0, i), so grid coordinates match
				// world x and z.
				go.transform.position = new Vector3(j, 0f, i);
				QueasyBakeAltCake cake = go.GetComponentInChildren <QueasyBakeAltCake>();
				// Every cake reports its score ticks into IncrementScore.
				cake.Initialize(IncrementScore);
				cakes[i].Add(cake);
			}
		}
		for (int i = 0; i < currentPlayers.Count; i++) {
			// The players list is indexed in step with currentPlayers, so it needs at least as
			// many entries.
			Renderer ovenRend = players[i].GetComponentInChildren <Renderer>();
			ovenRend.RecolorMainTexture(currentPlayers[i].GetPrimaryColor(), currentPlayers[i].GetSecondaryColor());
			// Keeps player 1's recolored oven material so the intro oven can be swapped to it near
			// the end of RunIntro.
			if (i == 0) player1OvenMat = ovenRend.material;
			shared.initialize.IInitializeWithPlayerProfile[] initWithProfiles = players[i].GetComponentsInChildren <shared.initialize.IInitializeWithPlayerProfile>();
			Animator playerAnimator = null;
			for (int j = 0; j < initWithProfiles.Length; j++) {
				initWithProfiles[j].Initialize(currentPlayers[i]);
				// If several initializable children carry an Animator, the last one found is the
				// one passed to the player.
				Animator maybeAnimator = (initWithProfiles[j] as Component).GetComponentInChildren <Animator>();
				if (maybeAnimator != null) playerAnimator = maybeAnimator;
			}
			Vector3 truePosition = startLayout == 0? startPositions0[i] : startLayout == 1? startPositions1[i] : startPositions2[i];
			// Each player's starting facing is its index cast to FaceDir.
			players[i].Initialize(currentPlayers[i], playerAnimator, truePosition, (Util.FaceDir)i, this);
			scorer.CreateScoreFor(i, 0d, scoreOutputs[i]);
		}

		DoIntro();
		autolog = new minigame.common.AutoLog("Queasy Bake alt");
	}

	protected override void SetInputSourcesOnSceneEnter(IEnumerable <PlayerProfile> playerProfiles) {
		foreach (PlayerProfile pp in playerProfiles) {
			// Human players keep their own input. Every other player gets an AI built from that
			// player's state and the grid size, and the AI is registered to receive minigame
			// state.
			if (pp.inputSourceType == PlayerProfile.PlayerType.Human) continue;
			int index = pp.PlayerIndex;
			QueasyBakeAltAI test = new QueasyBakeAltAI(pp.inputSourceType, players[index].myState, index, cakeGridDim_c, this);
			pp.SetInputSource(test, pp.inputSourceType, false);
			minigameStateWanters.Add(test);
		}
	}

	protected override void DoIntro() {
		SetCameras(true);
		// Runs RunIntro in sequence after a 0.01 s DoIn that does nothing.
		this.StartCoroutineSequence(shared.Coroutines.DoIn(0.01f, () => {}), RunIntro());
	}

	private void SetCameras(bool isIntro) {
		// Only the intro camera is toggled; turning it off leaves the main camera view showing.
		introCamera.enabled = isIntro;
	}

	private IEnumerator RunIntro() {
		Animator introPlayerAnimator = introPlayerContainer.GetComponentInChildren <Animator>();
		PlayerFaceAnimator introFace = introPlayerAnimator.GetComponentInChildren <PlayerFaceAnimator>();
		introFace.Initialize();
		HeadTag introHead = introPlayerContainer.GetComponentInChildren <HeadTag>();

		// The voice event path is built from player 1's character name.
		introVoice.AudioEventPath = "event:/Voice/" + players[0].playerProfile.CharacterName;
		introVoice.Initialize();

		const float schlurpSize_c = 0.7f;

		// Fades the cover from opaque black to clear over 0.7 s, running alongside the walk below.
		StartCoroutine(shared.Coroutines.LerpArbitrary <float>(f => screenFadeCover.color = new Color(0f, 0f, 0f, f), 1f, 0f, true, schlurpSize_c));

		//Shrink the baker
		sfxIntroShrink.Play();
		introPlayerAnimator.SetFloat("Move_Speed", 0.5f);
		// Walks the intro baker 5 units to the right over 2 s before the oven animation starts.
		yield return StartCoroutine(shared.Coroutines.LerpPosition(introPlayerAnimator.transform.parent, introPlayerAnimator.transform.parent.position + Vector3.right * 5f, true, 2f));

		//Open and close in one motion
		introOvenAnimator.SetTrigger("Suck");
		introPlayerAnimator.enabled = false;
		introVoice.SetParameter("Voice Index", 14f);
		introVoice.Play();
		// Tips the head 70 degrees over 0.15 s.
		yield return StartCoroutine(shared.Coroutines.LerpRotation(introHead.transform, introHead.transform.rotation * Quaternion.Euler(70f, 0f, 0f), true, 0.15f));
		yield return new WaitForSeconds(1f);
		particlesOpen.Play();
		yield return new WaitForSeconds(0.4f);
		sfxIntroFootstep.gameObject.SetActive(false);
		introFace.ChangeFace("Hurt");
		introPlayerAnimator.enabled = true;
		introPlayerAnimator.SetFloat("Move_Speed", 1f);
		introPlayerAnimator.speed = 1.5f;
		introVoice.SetParameter("Voice Index", 9f);
		introVoice.Play();
		StartCoroutine(shared.Coroutines.LerpRotation(introPlayerAnimator.transform.parent, Quaternion.Euler(0f, 180f, 0f), true, 0.2f));
		StartCoroutine(shared.Coroutines.LerpPosition(introPlayerAnimator.transform.parent, introOvenAnimator.transform.position + Vector3.up, true, 1.2f, false, shared.CoroutineLerps.SwoopIn2D));
		StartCoroutine(shared.Coroutines.DoIn(1f, () => particlesOpen.Stop(true, ParticleSystemStopBehavior.StopEmitting)));
		// Shrinks the baker to nothing over 1.2 s while it turns and swoops into the oven.
		yield return StartCoroutine(shared.Coroutines.LerpScale(introPlayerAnimator.transform.parent, Vector3.zero, 1.2f, shared.CoroutineLerps.SmoothStep)); 
		yield return new WaitForSeconds(0.6f);
		particlesClose.Play();
		// Swaps the intro oven to player 1's recolored material.
		introOvenAnimator.GetComponentInChildren <Renderer>().material = player1OvenMat;
		yield return new WaitForSeconds(0.7f);
		// A white fade in and out hides the camera switch between the two tweens.
		yield return StartCoroutine(shared.Coroutines.LerpArbitrary <float>(f => screenFadeCover.color = new Color(1f, 1f, 1f, f), 0f, 1f, true, 0.7f));
		SetCameras(false);
		yield return StartCoroutine(shared.Coroutines.LerpArbitrary <float>(f => screenFadeCover.color = new Color(1f, 1f, 1f, f), 1f, 0f, true, 0.7f));
		// After 0.5 s the instructions appear. Their callback creates the Ready/GO display, which
		// calls StartMinigame.
		StartCoroutine(shared.Coroutines.DoIn(0.5f, () => 
					ShowInstructions("QueasyBake_alt", "QueasyBake_alt_name", MinigameInstructionDisplayer.GifDisplayType.Double, true, "QueasyBake_alt_instructions1", "QueasyBake_alt_instructions2", () => 
						new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent <RectTransform>(), "Ready...", 30, "GO!", 42, false), false, false)));
	}

	protected override void StartMinigame() {
		base.StartMinigame();

		// The timer counts down 60 s and calls FinishMinigame when it reaches zero.
		ui.TimerDisplay.AddTo(timerOutput, minigameDuration_c, true, ui.TimerDisplay.NoDecimal_TwoDigits_Ceil, () => FinishMinigame(), true);
		for (int i = 0; i < players.Count; i++) players[i].OnGameStart();
	}


	/// <summary>
	/// Allows a step only if it stays inside 0 to 8 on both axes. For example, at x = 8 a Right
	/// move returns false. Any direction other than the four returns false.
	/// </summary>
	public bool ValidateMove(Util.FaceDir targetFaceDir, Vector2 currPos) {
		if (targetFaceDir == Util.FaceDir.Left) {
			return currPos.x > 0f;
		} else if (targetFaceDir == Util.FaceDir.Right) {
			return currPos.x < cakeGridDim_c - 1;
		} else if (targetFaceDir == Util.FaceDir.Down) {
			return currPos.y > 0f;
		} else if (targetFaceDir == Util.FaceDir.Up) {
			return currPos.y < cakeGridDim_c -1;
		} else {
			return false;
		}
	}


	/// <summary>
	/// Departure is cleared before landing, so if both positions are the same cell the player still
	/// ends up recorded on it.
	/// </summary>
	public void LandOn(PlayerProfile playerProfile, Vector2 landingOn, Vector2 departed) {
		cakes[Mathf.RoundToInt(departed.y)][Mathf.RoundToInt(departed.x)].Depart(playerProfile);
		cakes[Mathf.RoundToInt(landingOn.y)][Mathf.RoundToInt(landingOn.x)].LandOn(playerProfile);
	}

	public void Extinguish(Vector2 target) {
		cakes[Mathf.RoundToInt(target.y)][Mathf.RoundToInt(target.x)].Extinguish(false);
	}

	public void IncrementScore(int playerIndex) {
		// Ignores ticks from cakes burning before the start or after the end.
		if (hasGameEnded || !hasGameStarted) return;
		scorer.GetScore(playerIndex).Value++;
	}

	protected override void AlertPlayersOfMinigameEnd() {
		// Players are told first. Then every cake shrinks its flames gradually and is locked
		// against new fire.
		for (int i = 0; i < players.Count; i++) {
			players[i].OnGameEnd();
		}
		for (int i = 0; i < cakes.Count; i++) {
			for (int j = 0; j < cakes[i].Count; j++) {
				cakes[i][j].OnGameEnd();
			}
		}
	}

	protected override void DetermineRankings() {
		DeclareWinners(scorer.GetRankings());
	}

	protected override void OnPlayerWin(int playerIndex) {
		// Winners play their win reaction; losers get nothing.
		players[playerIndex].OnGameWin(false);
	}

	protected override void OnPlayerLose(int playerIndex) {
	}

	public CakeClearReturn IsImmediateCakeClear(int playerIndex, Util.FaceDir faceDir, Vector2 pos) {
		// Looks one cell ahead. For example, pos (3, 8) facing Up gives row 9, which is Invalid.
		int targetRow = Mathf.RoundToInt(pos.y) + (faceDir == Util.FaceDir.Up? 1 : faceDir == Util.FaceDir.Down? -1 : 0);
		int targetCol = Mathf.RoundToInt(pos.x) + (faceDir == Util.FaceDir.Right? 1 : faceDir == Util.FaceDir.Left? -1 : 0);
		//only out of bounds if the adjacent one is out of bounds
		if (targetRow > cakeGridDim_c - 1 || targetRow < 0 || targetCol < 0 || targetCol > cakeGridDim_c - 1) return CakeClearReturn.Invalid;
		// The occupancy check comes first, so a cell holding any player reports EnemyOnIt even if
		// it burns with the caller's fire.
		if (cakes[targetRow][targetCol].PlayerOnMe >= 0) return CakeClearReturn.EnemyOnIt;
		else return cakes[targetRow][targetCol].CurrentBurningPlayer != playerIndex? CakeClearReturn.Clear : CakeClearReturn.Yours;

	}

	public enum CakeClearReturn {
		Clear,
		Invalid,
		Yours,
		EnemyOnIt
	}

	/// <summary>
	/// Checks how close the cake is to not being all yours. Could theoretically be 1, but that would be a really weird situation -- you must have put the fire on the one you just passed over.
	/// </summary>
	public double GetRatioOfNotMyCake(int playerIndex, Util.FaceDir faceDir, Vector2 pos, out int total) {
		Vector2 diff;
		// Any direction other than Left, Right or Up is treated as Down.
		if (faceDir == Util.FaceDir.Left) diff = Vector2.left;
		else if (faceDir == Util.FaceDir.Right) diff = Vector2.right;
		else if (faceDir == Util.FaceDir.Up) diff = Vector2.up;
		else diff = Vector2.down;
		int notMine = 0;
		total = 0;
		pos += diff;
		// Walks from the next cell in that direction until the grid edge or an occupied cake. For
		// example, from (2, 4) facing Right it checks x = 3 to 8, so total is 6; if 2 of those
		// burn for this player it returns 4/6 ≈ 0.667.
		while (pos.x >= 0 && pos.x < cakeGridDim_c && pos.y >= 0 && pos.y < cakeGridDim_c) {
			int row = Mathf.RoundToInt(pos.y);
			int col = Mathf.RoundToInt(pos.x);
			if (IsCakeOccupied(row, col)) break;
			total++;
			if (cakes[row][col].CurrentBurningPlayer != playerIndex) notMine++;
			pos += diff;
		}
		// Through total, the caller also learns how many cells went into the ratio.
		return (double)notMine / total;

	}

	private bool IsCakeOccupied(int row, int col) {
		// Cells outside the grid count as occupied.
		if (row < 0 || row >= cakeGridDim_c || col < 0 || col >= cakeGridDim_c) return true;
		return cakes[row][col].PlayerOnMe >= 0;
	}

}
}
