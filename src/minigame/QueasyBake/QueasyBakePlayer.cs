#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE
#define IN_GAME
#endif

using UnityEngine;
using player;
using shared;
using shared.initialize;
using shared.move;
using System.Collections;

namespace minigame.QueasyBake
{
	public class QueasyBakePlayer : MinigamePlayer
	{
		/*******************/
		/* Serialized vars */
		/*******************/
		[SerializeField] Movement2D ironMovement;
		[SerializeField, Tooltip("The visual representation of the player character model.")] GameObject playerObject;

		/********************/
		/* Public accessors */
		/********************/
		/// <summary>
		/// Canvas for just this player's elements, probably only for showing scores at the end.
		/// </summary>
		[SerializeField, Tooltip("Canvas for just this player's elements, probably only for showing scores at the end.")] Canvas myCanvas;
		public Canvas MyCanvas{ get { return myCanvas; } }
		[SerializeField] Transform cameraPositionDuringScoreBreakdown;

		/******************/
		/* Private fields */
		/******************/
		QueasyBakeCake myCake;
		AnimatorTrackFloat characterAnimatorLean;

		/***************/
		/* Public methods */
		/******************/
		public QueasyBakePlayer() {}

		public void Initialize(PlayerProfile playerProfile, QueasyBakeCake myCake, Material ironMaterial)
		{
			Initialize(playerProfile);

			IInitializeWithPlayerProfile[] inits = playerObject.GetComponentsInChildren<IInitializeWithPlayerProfile>();
			for (int i = 0; i < inits.Length; i++)
				inits[i].Initialize(playerProfile);
			
			Initialize(playerProfile);

			this.myCake = myCake;

			ironMovement.Initialize(this.playerProfile);
			GetComponentInChildren<QueasyBakeBurner>().Initialize(myCake.CakeObject, myCake, myCake.PlayerBurnRadius, 4f, myCake.CakeColorMap, ironMaterial);

			characterAnimator = playerObject.GetComponentInChildren<Animator>();
			characterAnimator.SetTrigger("QueasyBake");
			characterAnimatorLean = new AnimatorTrackFloat(characterAnimator, this.playerProfile.SendVertAndHorizInput, 2, true, 0.2f, "InputVert", "InputHoriz");
		}

		public void OnDestroy()
		{
			characterAnimatorLean.Dispose();
		}


		protected override void EnableInput()
		{
			ironMovement.EnableMovement();

			characterAnimatorLean.Enable();
			characterAnimator.SetTrigger("QueasyBake");

			myCake.CanBurn = true;
		}
		
		public override void DisableInput()
		{
			ironMovement.DisableMovement();

			characterAnimatorLean.Disable();

			myCake.CanBurn = false;
		}
		
		public override void OnGameStart()
		{
			EnableInput();
		}

		public override void OnGameEnd()
		{
			DisableInput();

			characterAnimator.SetTrigger("IsIdle");
		}
		
		public int GetScore()
		{
			return (int)(myCake.Score * 100);
		}

		public IEnumerator ShowCakeScoreBreakdown()
		{
			return myCake.ShowScoreBreakdown(GetComponentInChildren<Camera>(), GetComponentInChildren<QueasyBakeBurner>().transform, cameraPositionDuringScoreBreakdown);
		}
	}
}
