namespace minigame.BelowTheBelt {
// This animates the conveyor belts for Below The Belt. I'm making the system more complex myself by not just simply animating/visually representing a conveyor's speed with math in script.

using shared.move;
using player;
using UnityEngine;
using UnityEngine.UI;

//Also the part that tells animators how fast to move and fills the arrow. This will be nicer than the "seek end of animation conditions".
public class ConveyorAnimator : MonoBehaviour {
	/// <summary>
	/// Drives a conveyor's visuals: arrow fill, direction colour, animator speed and the sped-up
	/// overlay.
	/// </summary>
	[SerializeField]
	[Tooltip("Animate with a separate visual, for aesthetic and so as to simplify the conveyor logic to not require joints and the like. Speed of 1 is forward.")]
	Animator conveyorAnimator;
	[SerializeField]
	[Tooltip("The arrow showing conveyor direction should visually empty and fill as the conveyor changes direction. Start to the right")]
	Image arrowSpriteFill;
	[SerializeField]
	[Tooltip("This overlap over the arrowSpriteFill has the actual arrow shape. Start to the right.")]
	Image arrowSpriteOverlay;
	[SerializeField]
	[Tooltip("This overlap over the arrowSpriteFill has the actual arrow shape. Start to the right.")]
	Image arrowSpriteOverlaySpeedUp;
	[SerializeField]
	[Tooltip("Additional things to recolor when conveyors change direction.")]
	SpriteRenderer[] recolors;
	[SerializeField]
	bool shouldStartSpedUp;

	public static readonly Color conveyorColorRight_c = new Color(1f, 0.3f, 1f);
	public static readonly Color conveyorColorLeft_c = new Color32(0xE1, 0xA2, 0x00, 0xFF);
	public static readonly Color conveyorColorShift_c = new Color(0.7f, 0.7f, 0.7f);

	public void Start() {
		if (shouldStartSpedUp) {
			OnHoldStart();
		} else {
			OnHoldEnd();
		}
	}

	public void UpdateVisuals(float normalizedArrowFill, bool canFlip, float currentSpeed) {
		arrowSpriteFill.fillAmount = normalizedArrowFill;
		// Grey while the belt is mid-change and cannot be flipped; pink for speed of zero or more,
		// amber for negative speed.
		Color color = !canFlip ? conveyorColorShift_c : (currentSpeed >= 0 ? conveyorColorRight_c : conveyorColorLeft_c);
		arrowSpriteFill.color = color;
		for (int i = 0; i < recolors.Length; i++) {
			recolors[i].color = color;
		}
		conveyorAnimator.SetFloat("speed", currentSpeed);
		// Negative speed plays the belt animation mirrored.
		conveyorAnimator.SetBool("shouldMirror", currentSpeed < 0);
	}

	public void SetArrowDirection(bool isRight) {
		// Fill origin 0 fills from the left for a rightward arrow; 1 fills from the right.
		arrowSpriteFill.fillOrigin = isRight ? 0 : 1;
		arrowSpriteOverlay.transform.localScale = isRight ? Vector3.one : new Vector3(-1, 1, 1);
		arrowSpriteOverlaySpeedUp.transform.localScale = arrowSpriteOverlay.transform.localScale;
	}

	public void OnHoldStart() {
		arrowSpriteOverlay.enabled = false;
		arrowSpriteOverlaySpeedUp.enabled = true;
	}

	public void OnHoldEnd() {
		arrowSpriteOverlay.enabled = true;
		arrowSpriteOverlaySpeedUp.enabled = false;
	}
}
}
