/*
 * Reads one Rewired Player's input through fixed action names. Axis queries map to GetAxis, and
 * hit and release queries map to GetButtonDown and GetButtonUp on that player, so these action
 * names must exist in the Rewired input configuration.
 */
using Rewired;

namespace input {
	public class InputSourceHuman : IInputSource, common.IUndisposable, IAHit, IAReleased, IBHit, IBReleased, IPauseHit, IPauseReleased, IVertical, IHorizontal {
		private Player player;
		private const string HorizontalInputName_c = "Horizontal";
		private const string VerticalInputName_c = "Vertical";
		private const string AButtonInputName_c = "A Button";
		private const string BButtonInputName_c = "B Button";
		private const string PauseButtonInputName_c = "Pause Button";

		/// <summary>
		/// Kept private so every instance is built with a Player; a null player would throw on the
		/// first query.
		/// </summary>
		private InputSourceHuman() {
		}

		public InputSourceHuman(Player player) {
			this.player = player;
		}

		/// <summary>
		/// Nothing to release, because the class registers for no updates and reads the player on
		/// demand.
		/// </summary>
		public void Dispose() {

		}

		public void Undispose() {

		}

		public float GetHorizontalInput() {
			return player.GetAxis(HorizontalInputName_c);
		}

		public float GetVerticalInput() {
			return player.GetAxis(VerticalInputName_c);
		}

		public bool IsAButtonHit() {
			return player.GetButtonDown(AButtonInputName_c);
		}

		public bool IsAButtonReleased() {
			return player.GetButtonUp(AButtonInputName_c);
		}

		public bool IsBButtonHit() {
			return player.GetButtonDown(BButtonInputName_c);
		}

		public bool IsBButtonReleased() {
			return player.GetButtonUp(BButtonInputName_c);
		}

		public bool IsPauseButtonHit() {
			return player.GetButtonDown(PauseButtonInputName_c);
		}

		public bool IsPauseButtonReleased() {
			return player.GetButtonUp(PauseButtonInputName_c);
		}
	}
}
