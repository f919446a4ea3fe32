/*
 * Builds the breakable asteroid box for the Blasteroids minigame and wires up what happens when it
 * is hit and broken. Awake gives each instance a random mesh and texture offset and hides the
 * inner orb. Create instantiates the prefab, stores the point value and attaches a collision
 * counter whose callbacks drive the hit display, the cracked texture and the break. Breaking
 * reveals the orb, which a player collects for points or a shot shatters, and two boxed flags make
 * each of those outcomes happen once.
 */
using core;
using static core.Callbacks;
using shared;
using shared.objectWith;
using System;
using ui;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.Blasteroids
{
	public class BlasteroidsBox : MonoBehaviour
	{
		public delegate void AwardPointsToPlayer(int playerIndex, int points);

		public const string boxObjectName_c = "Box";

		private DestroyAfterMultipleCollisions destroyer;
		[SerializeField]
		private Text shotsRemainingText;

		[SerializeField]
		private MeshFilter visualObject;

		[SerializeField]
		[Tooltip("The inner orb will be enabled once this asteroid is destroyed (rather than instantiating it on the fly).")]
		private GameObject orbObject;
		[SerializeField]
		[Tooltip("One of these models will randomly be chosen when the box is spawned.")]
		private Mesh[] asteroidPossibleModels;

		[SerializeField]
		private audio.AudioPlayer onHitSfx;
		[SerializeField]
		private audio.AudioPlayer onBreakSfx;

		/// <summary>
		/// Set false in Awake. The break callback checks and sets it, so the break work runs only
		/// once even if further hits arrive.
		/// </summary>
		private Box<bool> hasAsteroidBeenDestroyed;
		/// <summary>
		/// Shared by both orb detectors, so whichever of a player or a shot touches the orb first
		/// decides its fate and the other is ignored.
		/// </summary>
		private Box<bool> hasOrbBeenCollected;
			
		public void Awake()
		{
			visualObject.mesh = asteroidPossibleModels[core.Random.Range(0, asteroidPossibleModels.Length)];
			orbObject.SetActive(false);

			hasAsteroidBeenDestroyed = new Box<bool>(false);
			hasOrbBeenCollected = new Box<bool>(false);

			MeshRenderer boxRenderer = visualObject.GetComponent<MeshRenderer>();
			boxRenderer.material.SetTextureOffset("_MainTex", core.Random.RangeVector(-Vector3.one, Vector3.one));
		}

		/// <summary>
		/// Reads the remaining count from destroyer, which only Create assigns, so this depends on
		/// the box having been built through Create.
		/// </summary>
		private void OnShot()
		{
			shotsRemainingText.text = destroyer.numCollisionsRemaining.ToString();
			onHitSfx.Play();
		}

		public static GameObject Create(Vector3 position, Transform parent, int numHitsToBreak, int pointsOnBreak, AwardPointsToPlayer awardPointsToPlayer, VGO onDestroy, VGO onDestroyOrb)
		{
			GameObject boxObject = ResourceLoader.Instantiate("Minigame/Blasteroids/Box", true, parent, position);
			boxObject.name = boxObjectName_c;

			boxObject.GetComponentOrThrow<Int>().Value = pointsOnBreak;

			BlasteroidsBox box = boxObject.GetComponentOrThrow<BlasteroidsBox>();
			Renderer boxRenderer = boxObject.GetComponentInChildrenOrThrow<Renderer>();

			// Only colliders whose object is named "Shot" count as hits, and numHitsToBreak of
			// them are needed.
			DestroyAfterMultipleCollisions destroyer = DestroyAfterMultipleCollisions.AddTo(
				boxObject,
				numHitsToBreak,
				false,
				(collider) => collider.gameObject.name.Equals("Shot"),
				(collider) =>
			{
				if (box.hasAsteroidBeenDestroyed.Value)
				{
					return;
				}
				box.hasAsteroidBeenDestroyed.Value = true;

				box.onBreakSfx.Play();

				box.orbObject.SetActive(true);
				// Keeps the orb's world position but moves it from under the box into the box's
				// parent, which for boxes the controller spawns is the box container.
				box.orbObject.transform.SetParent(box.transform.parent, true);

				DetectObjectOfType.AddTo(box.orbObject, typeof(BlasteroidsPlayer), true, (detected) =>
				{
					if (box.hasOrbBeenCollected.Value)
					{
						return;
					}
					box.hasOrbBeenCollected.Value = true;

					awardPointsToPlayer((detected as BlasteroidsPlayer).playerIndex, pointsOnBreak);

					Color orbColor = Game.Instance.CurrentPlayers[(detected as BlasteroidsPlayer).playerIndex].GetPrimaryColorLighter();
					TextPopOutThenFade.Factory.ColorText color = new TextPopOutThenFade.Factory.ColorText(orbColor);

					// The "##" format prints no digits for a value of zero.
					TextPopOutThenFade.Factory.CreateWithSfx(parent, box.orbObject.transform.position + Vector3.back * 5, Vector3.zero, 1.1f, pointsOnBreak.ToString("##"), color);

					Destroy(box.orbObject);
				});

				DetectObjectOfType.AddTo(box.orbObject, typeof(BlasteroidsShot), true, (detected) =>
				{
					if (box.hasOrbBeenCollected.Value)
					{
						return;
					}
					box.hasOrbBeenCollected.Value = true;

					box.orbObject.GetComponentInChildren<BlasteroidsOrbAnimator>().OnShot();

					if (onDestroyOrb != null)
					{ 
						onDestroyOrb(box.orbObject);
					}
					Destroy(box.orbObject);
				});
			
				// The orb carries the same point value as the box, in its own Int component.
				Int orbWorth = box.orbObject.AddComponent<Int>();
				orbWorth.Value = pointsOnBreak;

				if (onDestroy != null)
				{		
					onDestroy(boxObject);
				}
				return;

			},
				(collider) =>
				{
					box.OnShot();
				},
				(collider) =>
			{
				boxRenderer.material.mainTexture = ResourceLoader.Get<Texture>("Minigame/Blasteroids/Asteroids/asteroidTexCracked");
			});

			box.destroyer = destroyer;

			return boxObject;
		}
	}
}
