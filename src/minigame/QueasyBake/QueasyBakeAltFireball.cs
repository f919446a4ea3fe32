/*
 * Runs one player's projectile. Initialize launches it forward at 15 units per second and tints
 * its mesh and both particle systems with the owner's primary color. Hitting a cake lights that
 * cake for the owner and does nothing else to the fireball. Hitting anything else hides and
 * freezes the fireball, removes its collider, plays a burst and a sizzle, and destroys it a second
 * later.
 */
using core;
using player;
using UnityEngine;

namespace minigame.QueasyBake {
public class QueasyBakeAltFireball : shared.CollisionBehaviour {
	private PlayerProfile playerProfile;
	[SerializeField] private Renderer mainRenderer;
	[SerializeField] private ParticleSystem mainParticles;
	[SerializeField] private ParticleSystem burstParticles;
	private Rigidbody myRigidbody;
	[SerializeField] private audio.AudioPlayer sfxSizzle;

	public void Initialize(PlayerProfile playerProfile) {
		this.playerProfile = playerProfile;
		myRigidbody = GetComponent <Rigidbody>();
		myRigidbody.velocity = transform.forward * 15f;
		// Copies the material so this fireball's tint doesn't change other fireballs.
		mainRenderer.material = Instantiate(mainRenderer.sharedMaterial);
		mainRenderer.material.JustRecolorWhole(playerProfile.GetPrimaryColor());
		Gradient grad = new Gradient();
		// The color holds the owner's primary until 0.3 of the lifetime, then moves to black.
		// Alpha stays full until halfway, then fades out by the end.
		grad.SetKeys(new GradientColorKey[] {new GradientColorKey(playerProfile.GetPrimaryColor(), 0.3f), new GradientColorKey(Color.black, 1f)}, new GradientAlphaKey[] {new GradientAlphaKey(1f, 0.5f), new GradientAlphaKey(0f, 1f)});
		var efs = mainParticles.colorOverLifetime;
		efs.color = new ParticleSystem.MinMaxGradient(grad);
		var bft = burstParticles.colorOverLifetime;
		bft.color = new ParticleSystem.MinMaxGradient(grad);
	}


	protected override void HandleCollisionEnter(GameObject other) {
		QueasyBakeAltCake cake = other.GetComponent <QueasyBakeAltCake>();
		if (cake == null) {
			mainRenderer.enabled = false;
			myRigidbody.isKinematic = true;
			Collider coll = GetComponent <Collider>();
			// Removing the collider stops further hits during the one-second burst.
			if (coll != null) Destroy(coll);
			burstParticles.Play();
			sfxSizzle.PlayIfNotAlready();
			// The delay lets the burst particles and the sizzle play before the object is
			// destroyed.
			StartCoroutine(shared.Coroutines.DoIn(1f, () => Destroy(gameObject)));
		} else {
			cake.Ignite(playerProfile);
		}
	}

	protected override void HandleCollisionExit(GameObject other) {
	}


}
}
