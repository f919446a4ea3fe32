/*
 * Base for input sources that compute their state in a per-tick OnUpdate callback and answer
 * queries from stored fields. Hits and releases are edges between the current and previous value
 * of each button; for example, IsAButtonHit is true only when isAButtonHit is true and
 * isAButtonPrev is false. Dispose and Undispose remove and re-add the callback with the updater,
 * and hasBeenDisposed keeps either one from unregistering or registering twice.
 */
using common;

namespace input {
	public abstract class InputSourceWithStatesBase : IInputSource, IUndisposable,
		IAHit, IAReleased, IBHit, IBReleased, IPauseHit, IPauseReleased, IVertical, IHorizontal {
		protected bool isAButtonHit, isAButtonPrev;
		protected bool isBButtonHit, isBButtonPrev;
		protected bool isPauseButtonHit, isPauseButtonPrev;
		protected float horizontalInput, verticalInput;

		private bool isPausable;

		protected bool hasBeenDisposed = false;

		/// <summary>
		/// isPausable chooses the pausable update list or the no-pause one. Dispose and Undispose
		/// must use the same choice, which is why it is stored.
		/// </summary>
		public InputSourceWithStatesBase(bool isPausable) {
			this.isPausable = isPausable;
			if(isPausable) {
				core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);
			}
			else {
				core.Game.Instance.Updater.RegisterForUpdateNoPause(OnUpdate);
			}
		}
		
		/// <summary>
		/// The finalizer goes through Dispose, whose flag makes it do nothing if the object is
		/// already disposed.
		/// </summary>
		~InputSourceWithStatesBase() {
			Dispose();
		}

		protected abstract void OnUpdate(float t);

		public virtual void Dispose() {
			if(!hasBeenDisposed) {
				hasBeenDisposed = true;
				if(isPausable) {
					core.Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
				}
				else {
					core.Game.Instance.Updater.UnregisterForUpdateNoPause(OnUpdate);
				}
			}
		}

		public virtual void Undispose() {
			if(hasBeenDisposed) {
				if(isPausable) {
					core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);
				}
				else {
					core.Game.Instance.Updater.RegisterForUpdateNoPause(OnUpdate);
				}
				hasBeenDisposed = false;
			}
		}

		public float GetHorizontalInput() {
			return horizontalInput;
		}

		public float GetVerticalInput() {
			return verticalInput;
		}

		public bool IsAButtonHit() {
			return isAButtonHit && !isAButtonPrev;
		}

		public bool IsAButtonReleased() {
			return !isAButtonHit && isAButtonPrev;
		}

		public bool IsBButtonHit() {
			return isBButtonHit && !isBButtonPrev;
		}

		public bool IsBButtonReleased() {
			return !isBButtonHit && isBButtonPrev;
		}

		public bool IsPauseButtonHit() {
			return isPauseButtonHit && !isPauseButtonPrev;
		}

		public bool IsPauseButtonReleased() {
			return !isPauseButtonHit && isPauseButtonPrev;
		}
	}
}
