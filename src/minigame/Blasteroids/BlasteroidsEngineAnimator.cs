/*
 * Scales a ship's two engine flames from thrust and turning. Initialize must come before Enable,
 * which hooks the A button to the thrust flag. UpdateAngle sets a turning step, and Update ramps
 * thrust each frame, moves the horizontal value and rescales the engines.
 */
using core.command;
using player;
using time;
using UnityEngine;

namespace minigame.Blasteroids
{
	public class BlasteroidsEngineAnimator : MonoBehaviour
	{
		private PlayerProfile controllingPlayer;

		[SerializeField]
		private float thrustDelta = 10;
		[SerializeField]
		private float horizontalDelta = 3;

		[SerializeField]
		private Transform leftEngine;
		[SerializeField]
		private Transform rightEngine;

		[SerializeField]
		private Vector3 scaleAtMinSpeed;
		[SerializeField]
		private Vector3 scaleAtMaxSpeed;

		private ICommand thrustDownCommand;
		private ICommand thrustUpCommand;

		private float currentHorizontal;
		private float currentThrust;
		private bool isThrustDown;

		private float currentHorizontalDelta;

		private bool canAnimate;

		public void Initialize(PlayerProfile controllingPlayer)
		{
			this.controllingPlayer = controllingPlayer;

			thrustDownCommand = new ExecuteCommand(OnThrustDown);
			thrustUpCommand = new ExecuteCommand(OnThrustUp);
		}

		public void Enable()
		{
			controllingPlayer.OnAButtonHit.Add(thrustDownCommand);
			controllingPlayer.OnAButtonReleased.Add(thrustUpCommand);
			canAnimate = true;
		}

		public void Disable()
		{
			controllingPlayer.OnAButtonHit.Remove(thrustDownCommand);
			controllingPlayer.OnAButtonReleased.Remove(thrustUpCommand);
			isThrustDown = false;
			canAnimate = false;
		}

		public void UpdateAngle(float angleNormalized)
		{
			// Maps a 0–1 angle to −1…1 and caps the step at horizontalDelta per second. For
			// example, 0.75 gives a target of 0.5, and at dt 0.02 with the default 3 the step is
			// at most 0.06. The step is stored and added on every Update until the next call.
			float target = (angleNormalized * 2) - 1;
			float delta = target - currentHorizontal;
			currentHorizontalDelta = Mathf.Sign(delta) * Mathf.Min(Mathf.Abs(delta), time.Time.deltaTime * horizontalDelta);
		}

		private void OnThrustDown()
		{
			isThrustDown = true;
		}

		private void OnThrustUp()
		{
			isThrustDown = false;
		}

		public void Update()
		{
			// With the default thrustDelta of 10, thrust goes from 0 to 1 in about 0.1 s of
			// holding.
			currentThrust = Mathf.Clamp01(currentThrust + ((isThrustDown ? 1f : -1f) * thrustDelta * time.Time.deltaTime));

			if (!canAnimate)
			{
				// While disabled, the horizontal value eases back toward 0 at the same capped
				// rate.
				currentHorizontalDelta = -Mathf.Sign(currentHorizontal) * Mathf.Min(Mathf.Abs(currentHorizontal), time.Time.deltaTime * horizontalDelta);
			}
			currentHorizontal = Mathf.Clamp(currentHorizontal + currentHorizontalDelta, -1f, 1f);

			// Turning can light one side without thrust. At h = 1 with no thrust, left is 0 and
			// right is 0.5, and at h = 0 both equal the thrust. The right value drives the left
			// engine and the left value drives the right one.
			float left = Mathf.Max(currentThrust, -currentHorizontal / 2) * Mathf.Clamp01(1 - currentHorizontal);
			float right = Mathf.Max(currentThrust, currentHorizontal / 2) * Mathf.Clamp01(1 + currentHorizontal);

			leftEngine.transform.localScale = Vector3.Lerp(scaleAtMinSpeed, scaleAtMaxSpeed, right);
			rightEngine.transform.localScale = Vector3.Lerp(scaleAtMinSpeed, scaleAtMaxSpeed, left);
		}

		public void OnControllingPlayerWins()
		{
			// Only sets thrust as held and leaves canAnimate untouched.
			isThrustDown = true;
		}
	}
}
