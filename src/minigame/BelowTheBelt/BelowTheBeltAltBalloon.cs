/*
 * Launches rigidbodies that land on the balloon from above and plays a bounce reaction. On
 * collision enter, a body whose position is higher than the balloon's plus a serialized margin has
 * its velocity replaced. Objects tagged as movable get the fixed serialized velocity. Other bodies
 * get an upward speed of 20, or 35 while their button listener reports A held. Each bounce also
 * fires the animator's Bounce trigger and, if a sound component is assigned, calls its collision
 * handler directly.
 */
namespace minigame.BelowTheBelt {
// A balloon for Below The Belt. (Probably only) on the max-speed conveyor.
using shared;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BelowTheBeltAltBalloon : CollisionBehaviour {

	const float bounceSpeedLow_c = 20;
	const float bounceSpeedHigh_c = 35;

	[SerializeField]
	[Tooltip("Shortcut for ensuring collisions come from above.")]
	float targetAdditionalRequiredHeight;
	[SerializeField]
	Renderer visual;
	[SerializeField]
	[Tooltip("Force velocity on non-player objects.")]
	Vector3 forcedVelocity;

	[SerializeField]
	Animator myAnimator;

	[SerializeField]
	[Tooltip("Optional. [1/18/20]: For some reason, AudioPlayCollisionInRegion doesn't receive all collisions that this does, so it will just be activated manually.")]
	audio.AudioPlayCollisionInRegion sfxBounce;

	public void Start() {
		// Recolors the material's sections with two independently picked pastel colors. This is
		// skipped when no renderer is assigned.
		if (visual != null) { visual.material = visual.material.GetRecoloredSections(ColorExtensions.GetROYGBVPastel(core.Random.Range(0, 6)), ColorExtensions.GetROYGBVPastel(core.Random.Range(0, 6))); }
	}

	protected override void HandleCollisionEnter(GameObject other) {
		Rigidbody rigidbody = other.GetComponent<Rigidbody>();
		if (rigidbody != null) {
			// Compares the two objects' origins, not the contact point, so the margin sets how far
			// above the balloon's origin the body's origin must be.
			if (rigidbody.transform.position.y > transform.position.y + targetAdditionalRequiredHeight) {
				DoBounce(rigidbody);
			}
		}
	}

	protected override void HandleCollisionExit(GameObject other) {
	}

	void DoBounce(Rigidbody collidingObject) {
		Vector3 endVelocity;
		if (collidingObject.GetComponent<shared.move.MovableTag>() != null) {
			endVelocity = forcedVelocity;
		} else {
			input.ButtonHeldListener bhl = collidingObject.GetComponent<input.ButtonHeldListener>();
			bool isHolding = bhl != null && bhl.IsADown();
			// Keeps the horizontal velocity and replaces the vertical one. With A held, (3, -8, 2)
			// becomes (3, 35, 2).
			endVelocity = collidingObject.velocity.MultiplyBy(1, 0, 1).AddTo(0, isHolding ? bounceSpeedHigh_c : bounceSpeedLow_c, 0);
		}
		collidingObject.velocity = endVelocity;
		AnimatorStateInfo state = myAnimator.GetCurrentAnimatorStateInfo(0);
		if (state.IsName("BalloonSway")) {
			// Folds the sway's current progress into SwayOffset, wrapped into 0..1. For example,
			// offset 0.7 plus normalized time 0.5 gives 0.2.
			myAnimator.SetFloat("SwayOffset", (myAnimator.GetFloat("SwayOffset") + state.normalizedTime) % 1);
		}
		myAnimator.SetTrigger("Bounce");
		//Hack a sfx call in.
		if (sfxBounce != null) { sfxBounce.HandleCollisionEnter(collidingObject.gameObject, null); }
	}
}
}
