/*
 * Extends PropelForward with a charge-and-release boost on the A button. Pressing starts charging,
 * which holds speed input at 0.1 and fades in an outline; releasing sets speed input to the
 * charged fraction. Initialize must run before EnableMovement, because it creates the commands
 * EnableMovement subscribes. When not charging, speed input steps back toward
 * normalizedInputDefault at inputDecayRate. A release can slow that rate, and it is restored once
 * the default is reached.
 */
using System;
using static core.Callbacks;
using core.command;
using input;
using player;
using time;
using UnityEngine;

namespace shared.move
{
	public class PropelForward_WithBoost : PropelForward
	{
		private float boostChargeTime;
		private float currentChargeTime;
		private core.Callbacks.Void onBoostStart;
		private core.Callbacks.Void onBoostEnd;
		private bool isCharging;
		private float initialDecayRate;
		[SerializeField]
		[Tooltip("The default input state. Input decays towards this when there's no player input.")]
		protected float normalizedInputDefault;
		
		[SerializeField]
		[Tooltip("The material on this will animate a color while charging and such, if present.")]
		private Renderer outlineRenderer;
		private float flickerTime;
		
		private ICommand boostPressCommand;
		private ICommand boostReleaseCommand;
		
		public void Initialize (PlayerProfile playerProfile, float boostChargeTime, core.Callbacks.Void onBoostStart, core.Callbacks.Void onBoostEnd)
		{
			base.Initialize (playerProfile);
			
			this.boostChargeTime = boostChargeTime;
			this.onBoostStart = onBoostStart;
			this.onBoostEnd = onBoostEnd;
			
			boostPressCommand = new core.command.ExecuteCommandPausable (OnBoostInputDown);
			boostReleaseCommand = new core.command.ExecuteCommandPausable (OnBoostInputUp);
			
			initialDecayRate = inputDecayRate;
			
			if (outlineRenderer != null)
			{
				// Instantiating the material gives this renderer its own copy, so the recolors
				// below don't change other renderers that share the original.
				outlineRenderer.material = UnityEngine.Object.Instantiate (outlineRenderer.material);
				
				outlineRenderer.material.JustRecolorWhole (Color.clear);
			}
		}

		public override void EnableMovement ()
		{
			// This guard stops the commands being added twice when EnableMovement is called while
			// already enabled.
			if (IsMovementEnabled)
			{
				return;
			}
			base.EnableMovement ();
			
			playerProfile.OnAButtonHit.Add (boostPressCommand);
			playerProfile.OnAButtonReleased.Add (boostReleaseCommand);
			normalizedSpeedInput = normalizedInputDefault;
		}
		
		public override void DisableMovement ()
		{
			base.DisableMovement ();
			
			playerProfile.OnAButtonHit.Remove (boostPressCommand);
			playerProfile.OnAButtonReleased.Remove (boostReleaseCommand);
			// Clearing isCharging makes a later ForceKillCharge return early without firing
			// onBoostEnd.
			isCharging = false;
			
			if (outlineRenderer != null)
			{
				outlineRenderer.JustRecolorMainTexture (Color.clear);
			}
		}

		public void ForceKillCharge ()
		{
			OnBoostInputUp ();
		}
		
		protected override void OnFixedUpdate()
		{
			if (isCharging)
			{
				// Charge time is capped at boostChargeTime, so the fraction used on release never
				// exceeds 1.
				currentChargeTime = Math.Min (boostChargeTime, currentChargeTime + time.Time.fixedDeltaTime);
				normalizedSpeedInput = 0.1f;
				
				if (outlineRenderer != null)
				{
					// Alpha grows with the square of the charge fraction, up to 0.5. For example,
					// half charged gives 0.5 squared over 2, which is 0.125.
					float newAlpha = Mathf.Pow (currentChargeTime / boostChargeTime, 2f) / 2f ;
					
					// At full charge the outline blinks: in each 0.25-second cycle, alpha is 0 for
					// the first 0.08 seconds.
					if (currentChargeTime >= boostChargeTime)
					{
						flickerTime += time.Time.fixedDeltaTime;
						
						if (flickerTime >= 0.25f)
						{
							flickerTime = 0f;
						}
						else if (flickerTime < 0.08f)
						{
							newAlpha = 0f;
						}
					}
					
					outlineRenderer.JustRecolorMainTexture (new Color (1f, 1f, 1f, newAlpha));
				}
			}
			else
			{
				normalizedSpeedInput = StepTowards (normalizedSpeedInput, normalizedInputDefault, inputDecayRate);
			}
			
			// Once speed input settles at the default, the decay rate returns to its initial
			// value, undoing any slowdown set on release.
			if (Mathf.Approximately (normalizedSpeedInput, normalizedInputDefault))
			{
				inputDecayRate = initialDecayRate;
			}
			
		}

		private void OnBoostInputDown()
		{
			isCharging = true;
			currentChargeTime = 0f;
			onBoostStart ();
		}
		
		private void OnBoostInputUp()
		{
			if (!isCharging)
			{
				return;
			}
			
			isCharging = false;
			
			if (outlineRenderer != null)
			{
				outlineRenderer.JustRecolorMainTexture (Color.clear);
			}
			
			onBoostEnd ();
			
			// For example, a boostChargeTime of 2 released after 1 second gives speed input 0.5.
			// The charge time is then set to -1 until the next press resets it.
			normalizedSpeedInput = currentChargeTime / boostChargeTime;
			ForceVelocity (0.5f);
			currentChargeTime = -1f;
			
			// A release above the default decays at the normal rate; a weaker release decays 20
			// times slower.
			if (normalizedSpeedInput > normalizedInputDefault)
			{
				inputDecayRate = initialDecayRate;
			}
			else
			{
				inputDecayRate = initialDecayRate / 20f;
			}
		}
	}
}
