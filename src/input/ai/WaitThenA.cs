using player;

namespace input.ai {
	/// <summary>
	/// Stands in for a computer player's input for a while (such as on an instructions screen):
	/// gives nothing for waitTime seconds, including while the game is paused, then presses A and
	/// holds it (a ready button fills only while A is held). Disposing it gives the player back the source
	/// it wrapped, if this is still the player's source.
	/// </summary>
	public class WaitThenA : InputSourceWithStatesBase {
		private IInputSource wrappedSource;
		private PlayerProfile playerProfile;
		private PlayerProfile.PlayerType inputSourceType;
		private float timeLeft;
		private bool hasPressed;

		public WaitThenA(IInputSource wrappedSource, PlayerProfile playerProfile, PlayerProfile.PlayerType inputSourceType, float waitTime) : base(false) {
			this.wrappedSource = wrappedSource;
			this.playerProfile = playerProfile;
			this.inputSourceType = inputSourceType;
			this.timeLeft = waitTime;
		}

		protected override void OnUpdate(float dt) {
			isAButtonPrev = isAButtonHit;
			if(hasPressed) {
				return;
			}

			timeLeft -= dt;
			if(timeLeft <= 0f) {
				isAButtonHit = true;
				hasPressed = true;
			}
		}

		public override void Dispose() {
			base.Dispose();
			if(playerProfile.inputSource == this) {
				playerProfile.SetInputSource(wrappedSource, inputSourceType, false);
			}
		}
	}
}
