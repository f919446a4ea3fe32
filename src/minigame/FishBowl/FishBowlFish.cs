/*
 * Drives one fish's leap in the bowl game. Start picks a horizontal speed and a surfacing delay
 * from the fish type, and moves the fish below and to the side of where it was placed. It then
 * schedules an upward push and, later, Surface, which plays the splash and sets isSurfacing. While
 * that flag is set, FixedUpdate applies gravity by hand until the fish falls to the bowl's bottom
 * height.
 */
using UnityEngine;
using UnityEngine.Serialization;
using core;
using shared;
using shared.objectWith;
using time;

namespace minigame.FishBowl {

	[RequireComponent(typeof(shared.objectWith.Double))]
	public class FishBowlFish : MonoBehaviour {
		public enum FishType {
			Bad,
			Mid,
			Good
		}
		[SerializeField]
		private FishType fishType;


		#region
		[SerializeField]
		private Rigidbody myRigidbody;
		[SerializeField]
		[Tooltip("Assumed to play on its own on Awake, and assumed to be positioned such that the initial fish placement has these ripples at y=0.")]
		private Animator rippleAnimator;
		[SerializeField]
		[Tooltip("Enabled when surfacing.")]
		private ParticleSystem surfaceSplash;
		[SerializeField]
		[Tooltip("Played when breaching.")]
		private audio.AudioPlayer sfxSplash;
		#endregion

		private bool isSurfacing;



		public void Start () {
			// Bad surfaces after 0.8 s, Mid after 1.8 s and Good after 2.2 s.
			float surfaceTime = fishType == FishType.Bad ? 0.8f : fishType == FishType.Good ? 2.2f : 1.8f;
			myRigidbody.velocity = core.Random.Sign() * Vector3.left * (fishType == FishType.Good ? 8 : fishType == FishType.Mid ? 4 : 2);
			// Steps the fish back along its own travel. For a Mid fish moving left at 4, x shifts
			// by +7.2, so it crosses its placed x when it surfaces 1.8 s later, if its x velocity
			// stays unchanged.
			transform.position = transform.position.AddTo(-surfaceTime * myRigidbody.velocity.x, -10, 0);
			StartCoroutine(Coroutines.DoIn(surfaceTime, () => Surface()));
			// The push comes 0.8 s before surfacing, so a Bad fish gets it at once.
			StartCoroutine(Coroutines.DoIn(surfaceTime - 0.8f, () => myRigidbody.velocity = myRigidbody.velocity.AddTo(0, 12.5f, 0)));
		}
		public void OnDestroy () {
			// Destroying the fish also destroys its parent object.
			Destroy(transform.parent.gameObject);
		}


		private void Surface () {
			myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, 7.5f, 0);
			isSurfacing = true;
			rippleAnimator.gameObject.SetActive(false);
			surfaceSplash.Play();
			sfxSplash.Play();
		}
		public void FixedUpdate () {
			if (isSurfacing) {
				float bottomOfBowl = -0.35f;
				// This checks only while falling, so the upward leg is not cut off at the start.
				if (myRigidbody.velocity.y < 0 && transform.position.y < bottomOfBowl) {
					myRigidbody.velocity = myRigidbody.velocity.MultiplyBy(1, 0, 1);
					transform.position = transform.position.MultiplyBy(1, 0, 1);
					// The y coordinate is zeroed, then set to exactly -0.35.
					transform.position = transform.position.AddTo(0, bottomOfBowl, 0);
					isSurfacing = false;
				}
				else {
					// This hand-applied gravity runs only while surfacing.
					myRigidbody.velocity = myRigidbody.velocity.AddTo(0, -29.4f * time.Time.deltaTime, 0);
				}
			}
		}

	}

}
