using shared;
using shared.initialize;
using UnityEngine;
using UnityEngine.UI;

namespace player {
	/// <summary>
	/// Poses a player's hand cursor. Each state but Idle has an animator bool of its name, and only
	/// the current state's is true. Initialize also shows the player's character's pointing hand on
	/// the hand image, if there is one.
	/// </summary>
	public class PlayerHandAnimator : MonoBehaviour, IInitializeWithPlayerProfile {
		public enum AnimationState {
			Idle,
			CanPoint,
			IsPressing,
			IsHoldingPress
		}

		[SerializeField]
		[Tooltip("If empty, the Animator on this object or in its children.")]
		private Animator animator;
		[SerializeField]
		[Tooltip("Optional. Shows the character's hand once initialized.")]
		private RawImage handImage;

		public void Initialize(PlayerProfile playerProfile) {
			Initialize(playerProfile, AnimationState.Idle);
		}

		public void Initialize(PlayerProfile playerProfile, AnimationState initialState) {
			if (handImage != null) {
				handImage.texture = ResourceLoader.Get<Texture2D>(playerProfile.ResourcesPath + "/Icons/Hand" + playerProfile.CharacterName + "_point", true);
			}
			SetState(initialState);
		}

		public void SetState(AnimationState state) {
			if (animator == null) {
				animator = GetComponentInChildren<Animator>();
				if (animator == null) {
					return;
				}
			}
			animator.SetBool(AnimationState.CanPoint.ToString(), state == AnimationState.CanPoint);
			animator.SetBool(AnimationState.IsPressing.ToString(), state == AnimationState.IsPressing);
			animator.SetBool(AnimationState.IsHoldingPress.ToString(), state == AnimationState.IsHoldingPress);
		}
	}
}
