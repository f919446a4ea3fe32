/*
 * Combines any number of registered input sources into one by sending each query to separate
 * per-capability lists. A source is added capability by capability through the Add/Remove pairs,
 * so one object may answer A presses but not the axes. A button query is true when any registered
 * source reports true, and each axis query returns the mean of all registered readings. Minigame
 * start and end, Dispose and Undispose are passed to every entry in every list that implements the
 * matching interface, so a source held in several lists gets the same call once per list.
 */
using System.Collections.Generic;
using common;
using minigame;

namespace input {
	public class InputMultiSource : 
		IInputSource,
		IWantMinigameState, IUndisposable,
		IAHit, IAReleased, IBHit, IBReleased, IPauseHit, IPauseReleased, IVertical, IHorizontal
	{
		/// <summary>
		/// One list per capability. An entry appears at most once in a list, but the same object
		/// may sit in several lists at once.
		/// </summary>
		private List<IAHit> isAHits = new List<IAHit>();
		private List<IAReleased> isAReleaseds = new List<IAReleased>();
		private List<IBHit> isBHits = new List<IBHit>();
		private List<IBReleased> isBReleaseds = new List<IBReleased>();
		private List<IPauseHit> isPauseHits = new List<IPauseHit>();
		private List<IPauseReleased> isPauseReleaseds = new List<IPauseReleased>();
		private List<IVertical> getVerticals = new List<IVertical>();
		private List<IHorizontal> getHorizontals = new List<IHorizontal>();

		#region Source Manipulation
		/// <summary>
		/// The linear Contains check blocks duplicates, so adding the same source twice to one list
		/// leaves one entry, and its reading counts once in the averages.
		/// </summary>
		private void AddToList<T>(List<T> list, T value) {
			if(!list.Contains(value)) {
				list.Add(value);
			}
		}

		public void AddIAHit(IAHit iAHit) {
			AddToList<IAHit>(isAHits, iAHit);
		}

		/// <summary>
		/// List.Remove drops the first match and returns false when the source was never added, so
		/// removing twice is harmless.
		/// </summary>
		public void RemoveIAHit(IAHit iAHit) {
			isAHits.Remove(iAHit);
		}

		public void AddIAReleased(IAReleased iAReleased) {
			AddToList<IAReleased>(isAReleaseds, iAReleased);
		}

		public void RemoveIAReleased(IAReleased iAReleased) {
			isAReleaseds.Remove(iAReleased);
		}

		public void AddIBHit(IBHit iBHit) {
			AddToList<IBHit>(isBHits, iBHit);
		}

		public void RemoveIBHit(IBHit iBHit) {
			isBHits.Remove(iBHit);
		}

		public void AddIBReleased(IBReleased iBReleased) {
			AddToList<IBReleased>(isBReleaseds, iBReleased);
		}

		public void RemoveIBReleased(IBReleased iBReleased) {
			isBReleaseds.Remove(iBReleased);
		}

		public void AddIPauseHit(IPauseHit iPauseHit) {
			AddToList<IPauseHit>(isPauseHits, iPauseHit);
		}

		public void RemoveIPauseHit(IPauseHit iPauseHit) {
			isPauseHits.Remove(iPauseHit);
		}

		public void AddIPauseReleased(IPauseReleased iPauseReleased) {
			AddToList<IPauseReleased>(isPauseReleaseds, iPauseReleased);
		}

		public void RemoveIPauseReleased(IPauseReleased iPauseReleased) {
			isPauseReleaseds.Remove(iPauseReleased);
		}

		public void AddIVertical(IVertical iVertical) {
			AddToList<IVertical>(getVerticals, iVertical);
		}

		public void RemoveIVertical(IVertical iVertical) {
			getVerticals.Remove(iVertical);
		}

		public void AddIHorizontal(IHorizontal iHorizontal) {
			AddToList<IHorizontal>(getHorizontals, iHorizontal);
		}

		public void RemoveIHorizontal(IHorizontal iHorizontal) {
			getHorizontals.Remove(iHorizontal);
		}
		#endregion
		#region IWantMinigameState
		/// <summary>
		/// Walks the lists in a fixed order: A hit, A released, B hit, B released, pause hit, pause
		/// released, vertical, horizontal. A source in all eight lists gets OnMinigameStart eight
		/// times.
		/// </summary>
		public void OnMinigameStart() {
			CheckForWantMinigameStart<IAHit>(isAHits);
			CheckForWantMinigameStart<IAReleased>(isAReleaseds);
			CheckForWantMinigameStart<IBHit>(isBHits);
			CheckForWantMinigameStart<IBReleased>(isBReleaseds);
			CheckForWantMinigameStart<IPauseHit>(isPauseHits);
			CheckForWantMinigameStart<IPauseReleased>(isPauseReleaseds);
			CheckForWantMinigameStart<IVertical>(getVerticals);
			CheckForWantMinigameStart<IHorizontal>(getHorizontals);
		}

		public void OnMinigameEnd() {
			CheckForWantMinigameEnd<IAHit>(isAHits);
			CheckForWantMinigameEnd<IAReleased>(isAReleaseds);
			CheckForWantMinigameEnd<IBHit>(isBHits);
			CheckForWantMinigameEnd<IBReleased>(isBReleaseds);
			CheckForWantMinigameEnd<IPauseHit>(isPauseHits);
			CheckForWantMinigameEnd<IPauseReleased>(isPauseReleaseds);
			CheckForWantMinigameEnd<IVertical>(getVerticals);
			CheckForWantMinigameEnd<IHorizontal>(getHorizontals);

		}

		/// <summary>
		/// Generic over the element type so one helper serves all eight interface lists; entries
		/// that do not implement IWantMinigameState are skipped by the type test.
		/// </summary>
		private static void CheckForWantMinigameStart<T>(List<T> list) {
			for(int i = 0; i < list.Count; i++) {
				if(list[i] is IWantMinigameState) {
					(list[i] as IWantMinigameState).OnMinigameStart();
				}
			}
		}

		private static void CheckForWantMinigameEnd<T>(List<T> list) {
			for(int i = 0; i < list.Count; i++) {
				if(list[i] is IWantMinigameState) {
					(list[i] as IWantMinigameState).OnMinigameEnd();
				}
			}
		}
		#endregion
		#region IDisposable
		/// <summary>
		/// Passes disposal on to the held sources. An entry in several lists is disposed once per
		/// list, so held sources must tolerate repeated calls, as the hasBeenDisposed flag in
		/// InputSourceWithStatesBase does.
		/// </summary>
		public void Dispose() {
			for(int i = 0; i < isAHits.Count; i++) {
				if(isAHits[i] is IInputSource) {
					(isAHits[i] as System.IDisposable).Dispose();
				}
			}

			for(int i = 0; i < isAReleaseds.Count; i++) {
				if(isAReleaseds[i] is System.IDisposable) {
					(isAReleaseds[i] as System.IDisposable).Dispose();
				}
			}

			for(int i = 0; i < isBHits.Count; i++) {
				if(isBHits[i] is System.IDisposable) {
					(isBHits[i] as System.IDisposable).Dispose();
				}
			}

			for(int i = 0; i < isBReleaseds.Count; i++) {
				if(isBReleaseds[i] is System.IDisposable) {
					(isBReleaseds[i] as System.IDisposable).Dispose();
				}
			}

			for(int i = 0; i < isPauseHits.Count; i++) {
				if(isPauseHits[i] is System.IDisposable) {
					(isPauseHits[i] as System.IDisposable).Dispose();
				}
			}

			for(int i = 0; i < isPauseReleaseds.Count; i++) {
				if(isPauseReleaseds[i] is System.IDisposable) {
					(isPauseReleaseds[i] as System.IDisposable).Dispose();
				}
			}

			for(int i = 0; i < getHorizontals.Count; i++) {
				if(getHorizontals[i] is System.IDisposable) {
					(getHorizontals[i] as System.IDisposable).Dispose();
				}
			}

			for(int i = 0; i < getVerticals.Count; i++) {
				if(getVerticals[i] is System.IDisposable) {
					(getVerticals[i] as System.IDisposable).Dispose();
				}
			}
		}

		/// <summary>
		/// Mirrors Dispose in list order, handing Undispose to every entry that implements
		/// common.IUndisposable; repeated calls on one entry rely on that entry's own guard.
		/// </summary>
		public void Undispose() {
			for(int i = 0; i < isAHits.Count; i++) {
				if(isAHits[i] is common.IUndisposable) {
					(isAHits[i] as common.IUndisposable).Undispose();
				}
			}

			for(int i = 0; i < isAReleaseds.Count; i++) {
				if(isAReleaseds[i] is common.IUndisposable) {
					(isAReleaseds[i] as common.IUndisposable).Undispose();
				}
			}

			for(int i = 0; i < isBHits.Count; i++) {
				if(isBHits[i] is common.IUndisposable) {
					(isBHits[i] as common.IUndisposable).Undispose();
				}
			}

			for(int i = 0; i < isBReleaseds.Count; i++) {
				if(isBReleaseds[i] is common.IUndisposable) {
					(isBReleaseds[i] as common.IUndisposable).Undispose();
				}
			}

			for(int i = 0; i < isPauseHits.Count; i++) {
				if(isPauseHits[i] is common.IUndisposable) {
					(isPauseHits[i] as common.IUndisposable).Undispose();
				}
			}

			for(int i = 0; i < isPauseReleaseds.Count; i++) {
				if(isPauseReleaseds[i] is common.IUndisposable) {
					(isPauseReleaseds[i] as common.IUndisposable).Undispose();
				}
			}

			for(int i = 0; i < getHorizontals.Count; i++) {
				if(getHorizontals[i] is common.IUndisposable) {
					(getHorizontals[i] as common.IUndisposable).Undispose();
				}
			}

			for(int i = 0; i < getVerticals.Count; i++) {
				if(getVerticals[i] is common.IUndisposable) {
					(getVerticals[i] as common.IUndisposable).Undispose();
				}
			}
		}
		#endregion
		#region Input methods
		/// <summary>
		/// Returns on the first source that reports a hit, so later sources in the list are not
		/// queried in that call, and an empty list yields false. The other five button queries
		/// follow the same pattern.
		/// </summary>
		public bool IsAButtonHit() {
			for(int i = 0; i < isAHits.Count; i++) {
				if(isAHits[i].IsAButtonHit()) {
					return true;
				}
			}

			return false;
		}

		public bool IsAButtonReleased() {
			for(int i = 0; i < isAReleaseds.Count; i++) {
				if(isAReleaseds[i].IsAButtonReleased()) {
					return true;
				}
			}

			return false;
		}

		public bool IsBButtonHit() {
			for(int i = 0; i < isBHits.Count; i++) {
				if(isBHits[i].IsBButtonHit()) {
					return true;
				}
			}

			return false;
		}

		public bool IsBButtonReleased() {
			for(int i = 0; i < isBReleaseds.Count; i++) {
				if(isBReleaseds[i].IsBButtonReleased()) {
					return true;
				}
			}

			return false;
		}

		public bool IsPauseButtonHit() {
			for(int i = 0; i < isPauseHits.Count; i++) {
				if(isPauseHits[i].IsPauseButtonHit()) {
					return true;
				}
			}

			return false;
		}

		public bool IsPauseButtonReleased() {
			for(int i = 0; i < isPauseReleaseds.Count; i++) {
				if(isPauseReleaseds[i].IsPauseButtonReleased()) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the arithmetic mean of all vertical readings, so opposing inputs cancel instead
		/// of one winning. For example, readings of 1 and -0.5 give 0.5 / 2 = 0.25.
		/// </summary>
		public float GetVerticalInput() {
			float num = 0f;
			for(int i = 0; i < getVerticals.Count; i++) {
				num += getVerticals[i].GetVerticalInput();
			}
			return num / ((float)getVerticals.Count);
		}

		public float GetHorizontalInput() {
			float num = 0f;
			for(int i = 0; i < getHorizontals.Count; i++) {
				num += getHorizontals[i].GetHorizontalInput();
			}
			return num / ((float)getHorizontals.Count);
		}
		#endregion
	}
}
