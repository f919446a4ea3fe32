using player;

namespace input {
	/// <summary>
	/// Lets another source drive a player for a while (a scripted intro, say): it gives the
	/// interposed source's input, and remembers the source and type the player had when it was
	/// built. The caller sets it as the player's source. Dispose gives the player back that source
	/// and type, then disposes the interposed source; it throws InvalidOperationException if the
	/// player's source is no longer this interposer. A second Dispose does nothing.
	/// </summary>
	public class InputInterposer : IInputSource, IAHit, IAReleased, IBHit, IBReleased, IPauseHit, IPauseReleased, IVertical, IHorizontal {
		private PlayerProfile playerProfile;
		private IInputSource interposedSource;
		private IInputSource originalSource;
		private PlayerProfile.PlayerType originalSourceType;
		private bool hasBeenDisposed;

		public InputInterposer(PlayerProfile playerProfile, IInputSource interposedSource) {
			this.playerProfile = playerProfile;
			this.interposedSource = interposedSource;
			this.originalSource = playerProfile.inputSource;
			this.originalSourceType = playerProfile.inputSourceType;
		}

		public void Dispose() {
			if(hasBeenDisposed) {
				return;
			}
			if(playerProfile.inputSource != this) {
				throw new System.InvalidOperationException("Player " + playerProfile.PlayerIndex + "'s input source was replaced while an InputInterposer was in place.");
			}

			hasBeenDisposed = true;
			playerProfile.SetInputSource(originalSource, originalSourceType, false);
			interposedSource.Dispose();
		}

		public float GetHorizontalInput() {
			return interposedSource.GetHorizontalInput();
		}

		public float GetVerticalInput() {
			return interposedSource.GetVerticalInput();
		}

		public bool IsAButtonHit() {
			return interposedSource.IsAButtonHit();
		}

		public bool IsAButtonReleased() {
			return interposedSource.IsAButtonReleased();
		}

		public bool IsBButtonHit() {
			return interposedSource.IsBButtonHit();
		}

		public bool IsBButtonReleased() {
			return interposedSource.IsBButtonReleased();
		}

		public bool IsPauseButtonHit() {
			return interposedSource.IsPauseButtonHit();
		}

		public bool IsPauseButtonReleased() {
			return interposedSource.IsPauseButtonReleased();
		}
	}
}
