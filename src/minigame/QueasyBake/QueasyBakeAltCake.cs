/*
 * Tracks the fire and the occupant of one cake on the grid. The controller calls Initialize with a
 * score callback. Fireballs call Ignite, and player moves reach LandOn and Depart through the
 * controller. While the cake is lit, Update calls the callback for the burning player every third
 * of a second. The first time the cake is put out, its second material turns to the baked color.
 * OnGameEnd shrinks the flames and blocks any further ignition.
 */
using System.Collections.Generic;
using core;
using player;
using UnityEngine;

namespace minigame.QueasyBake {

/// <summary>
/// A single cake on the grid. Fireballs ignite it, and while it burns it scores for the player whose fire is on it.
/// </summary>
public class QueasyBakeAltCake : MonoBehaviour {
	[SerializeField] private GameObject flameContainer;
	[SerializeField, Tooltip("For flames")] private Renderer[] recolorThese;
	[SerializeField, Tooltip("Ths cake itself, to be \"burned.\"")] private Renderer cakeRenderer;
	[SerializeField, Tooltip("A cake will just become baked if it gets hit with any fire.")] Color bakedColor;
	private bool hasBeenBurned = false;
	private Material burnMe;
	private PlayerProfile currBurningPlayer;
	private PlayerProfile currOccupyingPlayer;
	private List <Texture2D> origRecolorTexes = new List <Texture2D>();
	/// <summary>
	/// Seconds between score ticks, so a cake that stays lit scores about three points per second.
	/// </summary>
	const float scoreTick_c = 1f/3f;
	private float currTick;
	/// <summary>
	/// Returns -1 when there is no fire. Since -1 never equals a player index, the controller's "is
	/// it mine" checks treat an unlit cake as not yours.
	/// </summary>
	public int CurrentBurningPlayer {get {return currBurningPlayer == null? -1 : currBurningPlayer.PlayerIndex;}}
	/// <summary>
	/// Returns -1 when nobody stands here; the controller treats any value of 0 or more as
	/// occupied.
	/// </summary>
	public int PlayerOnMe {get {return currOccupyingPlayer == null? -1 : currOccupyingPlayer.PlayerIndex;}}
	private bool isLit = false;
	private Callbacks.VInt onPlayerScore;
	private Coroutine lerpingScale;
	private bool isGameOver = false;

	public void Initialize(Callbacks.VInt onPlayerScore) {
		this.onPlayerScore = onPlayerScore;
		// Gives each flame renderer its own material copy, so recoloring this cake's flames leaves
		// other cakes alone.
		for (int i = 0; i < recolorThese.Length; i++) recolorThese[i].material = UnityEngine.Object.Instantiate <Material>(recolorThese[i].sharedMaterial);
		// The flames start hidden at zero scale, and Ignite grows them.
		flameContainer.transform.localScale = Vector3.zero;
		Material[] mats = cakeRenderer.materials;
		// Only material slot 1 is copied, so the cake renderer needs at least two materials. The
		// edited array is assigned back so that the renderer uses the copy.
		burnMe = Instantiate(mats[1]);
		mats[1] = burnMe;
		cakeRenderer.materials = mats;
	}

	public void Ignite(PlayerProfile playerProfile) {
		if (isGameOver) return;
		currBurningPlayer = playerProfile;
		for (int i = 0; i < recolorThese.Length; i++) {
			// The original texture is cached only on the first ignition, so each later steal
			// recolors from the untouched original and not from a texture that is already tinted.
			if (origRecolorTexes.Count <= i) origRecolorTexes.Add(recolorThese[i].material.mainTexture as Texture2D);
			Texture2D t = origRecolorTexes[i].RecolorSections(playerProfile.GetPrimaryColor(), Color.clear, Color.clear);
			recolorThese[i].material.mainTexture = t;
		}
		isLit = true;
		// Resetting the tick makes a new owner wait a full interval before scoring.
		currTick = 0f;
		// Stops any running scale tween first, so two coroutines don't fight over the flame scale.
		if (lerpingScale != null) StopCoroutine(lerpingScale);
		lerpingScale = StartCoroutine(shared.Coroutines.LerpScale(flameContainer.transform, Vector3.one, 0.2f));
	}

	public void Extinguish(bool isGradual) {
		if (!isLit) return;
		if (lerpingScale != null) StopCoroutine(lerpingScale);
		if (!isGradual) flameContainer.transform.localScale = Vector3.zero;
		else lerpingScale = StartCoroutine(shared.Coroutines.LerpScale(flameContainer.transform, Vector3.zero, 0.2f));
		isLit = false;
		currBurningPlayer = null;
		// The baked recolor happens once; later burns and extinguishes leave the cake's color as
		// it is.
		if (!hasBeenBurned) {
			hasBeenBurned = true;
			burnMe.JustRecolorWhole(bakedColor);
		}
	}

	public void LandOn(PlayerProfile playerProfile) {
		// Standing on a cake puts its fire out at once, with no shrink animation.
		Extinguish(false);
		currOccupyingPlayer = playerProfile;
	}

	public void Depart(PlayerProfile playerProfile) {
		// Clears the cake only if this same player is still recorded, so a late departure can't
		// erase a player who has since landed.
		if (currOccupyingPlayer == playerProfile) currOccupyingPlayer = null;
	}

	public void Update() {
		if (!isLit) return;
		currTick += time.Time.deltaTime;
		// Subtracting the interval keeps the leftover time. For example, 0.40 s accumulated gives
		// one point and leaves about 0.067 s toward the next one.
		if (currTick > scoreTick_c) {
			currTick -= scoreTick_c;
			onPlayerScore(currBurningPlayer.PlayerIndex);
		}
	}

	public void OnGameEnd() {
		Extinguish(true);
		// Once set, this flag makes every later Ignite return early, so cakes stay unlit after the
		// end.
		isGameOver = true;
	}

}
}
