/*
 * Merges several human input sources for menus, where any player may drive the cursor. A button
 * query is true as soon as any source reports it, and each axis query adds every source's reading
 * and clamps the sum to the -1 to 1 range. The sources are fixed at construction, and this wrapper
 * never disposes or undisposes them.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace input {
	public class InputSourceMenuAllHumans : IInputSource, common.IUndisposable, IAHit, IAReleased, IBHit, IBReleased, IPauseHit, IPauseReleased, IVertical, IHorizontal {
		private List<IInputSource> inputSources;

		private InputSourceMenuAllHumans() { }
		/// <summary>
		/// Copies the params array into its own list. Every source must also implement each
		/// capability interface, because the query methods cast to them and a missing one throws
		/// InvalidCastException.
		/// </summary>
		public InputSourceMenuAllHumans(params IInputSource[] allHumanInputSources) {
			inputSources = new List<IInputSource>(allHumanInputSources);
		}

		public void Dispose() {

		}

		public void Undispose() {

		}

		/// <summary>
		/// Sums before clamping: sticks at 0.8 and 0.6 give 1.4, which is returned as 1, while 0.8
		/// and -0.8 cancel to 0.
		/// </summary>
		public float GetHorizontalInput() {
			float ret = 0;
			for(int i = 0; i < inputSources.Count; i++) {
				ret += ((IHorizontal)inputSources[i]).GetHorizontalInput();
			}
			return Math.Max(-1, Math.Min(1, ret));
		}

		public float GetVerticalInput() {
			float ret = 0;
			for(int i = 0; i < inputSources.Count; i++) {
				ret += ((IVertical)inputSources[i]).GetVerticalInput();
			}
			return Math.Max(-1, Math.Min(1, ret));
		}

		public bool IsAButtonHit() {
			for(int i = 0; i < inputSources.Count; i++) {
				if(((IAHit)inputSources[i]).IsAButtonHit()) {
					return true;
				}
			}

			return false;
		}

		public bool IsAButtonReleased() {
			for(int i = 0; i < inputSources.Count; i++) {
				if(((IAReleased)inputSources[i]).IsAButtonReleased()) {
					return true;
				}
			}

			return false;
		}

		public bool IsBButtonHit() {
			for(int i = 0; i < inputSources.Count; i++) {
				if(((IBHit)inputSources[i]).IsBButtonHit()) {
					return true;
				}
			}

			return false;
		}

		public bool IsBButtonReleased() {
			for(int i = 0; i < inputSources.Count; i++) {
				if(((IBReleased)inputSources[i]).IsBButtonReleased()) {
					return true;
				}
			}

			return false;
		}

		public bool IsPauseButtonHit() {
			for(int i = 0; i < inputSources.Count; i++) {
				if(((IPauseHit)inputSources[i]).IsPauseButtonHit()) {
					return true;
				}
			}

			return false;
		}

		public bool IsPauseButtonReleased() {
			for(int i = 0; i < inputSources.Count; i++) {
				if(((IPauseReleased)inputSources[i]).IsPauseButtonReleased()) {
					return true;
				}
			}

			return false;
		}
	}
}
