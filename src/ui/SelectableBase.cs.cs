/*
 * Base for menu elements a cursor moves between. Each element keeps a list of neighbors tagged
 * with a direction angle in radians, and TryGetNeighborInDirection picks the neighbor whose angle
 * is nearest an input direction. Links come from initialNeighbors in Awake, from explicit
 * NavigableElement values, or from static helpers that wire a list as a sequence or grid. Links
 * are one-way; RemoveFromAndLinkNeighbors cross-links an element's neighbors with each other and
 * detaches it before clearing its own list. Subclasses supply the highlight, unhighlight and
 * select reactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ui
{
	public abstract class SelectableBase : MonoBehaviour
	{
		[SerializeField, Tooltip("If specified, actualTarget's position will be used instead of this object's position when setting angles to neighbors.")]
		private Transform actualTarget;
		[SerializeField, Tooltip("If initial neighbors are known, specify them here to add them based on directions to them.")]
		SelectableBase[] initialNeighbors;

		public abstract void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams);
		public abstract void OnHighlight(MenuCursor cursorOverThis);
		public abstract void OnUnhighlight(MenuCursor cursorOverThis);

		private Vector3 Position { get { return actualTarget != null ? actualTarget.position : transform.position; } }
		private Quaternion Rotation { get { return actualTarget != null ? actualTarget.rotation : transform.rotation; } }
		/// <summary>
		/// Holds at most one entry per element, because both AddNeighbor overloads skip elements
		/// already present.
		/// </summary>
		protected List<NavigableElement> neighborElements = new List<NavigableElement>();

		public void Awake()
		{
			if(initialNeighbors != null) {
				for(int n = 0; n < initialNeighbors.Length; n++)
					AddNeighbor(initialNeighbors[n]);
			}
		}

		public void AddNeighbor(NavigableElement neighbor)
		{
			// Duplicates are matched by element only, so a second entry with a different angle is
			// dropped rather than replacing the first.
			var existing = neighborElements.Where(n => n.element == neighbor.element);
			if(existing.Count() == 0)
				neighborElements.Add(neighbor);
		}
		public void AddNeighbor(SelectableBase neighbor)
		{
			var existing = neighborElements.Where(n => n.element == neighbor);
			if(existing.Count() == 0) {
				// The normalized offset to the neighbor is rotated by this element's rotation;
				// only x and y are used, so depth differences are ignored.
				var dir = Rotation * (neighbor.Position - Position).normalized;
				NavigableElement nav = new NavigableElement(dir.x, dir.y, neighbor);
				neighborElements.Add(nav);
			}
		}

		public void RemoveNeighbor(NavigableElement neighbor)
		{
			var neighborPreexisting = neighborElements.Where(n => n.element == neighbor.element);
			// Every entry pointing at that element is removed.
			neighborElements.RemoveAll(n => neighborPreexisting.Contains(n));
		}
		public void RemoveNeighbor(SelectableBase neighbor)
		{
			var neighborPreexisting = neighborElements.Where(n => n.element == neighbor);
			neighborElements.RemoveAll(n => neighborPreexisting.Contains(n));
		}
		public void ClearNeighbors() { neighborElements.Clear(); }

		// Used when the element is no longer available; extricates this element from the navigation chain.
		public void RemoveFromAndLinkNeighbors()
		{
			// Each neighbor a gets a link to every other neighbor b, using the unrotated offset
			// from a's position to b's; if a already links to b, AddNeighbor keeps the old angle.
			for(var a = 0; a < neighborElements.Count; a++) {
				// Reconnect any neighbor nodes with this selectable's neighbors.
				for(var b = 0; b < neighborElements.Count; b++) {
					if(a == b) continue;
					var targetX = neighborElements[b].element.Position.x - neighborElements[a].element.Position.x;
					var targetY = neighborElements[b].element.Position.y - neighborElements[a].element.Position.y;
					var newNeighbor = new NavigableElement(targetX, targetY, neighborElements[b].element);
					neighborElements[a].element.AddNeighbor(newNeighbor);
				}
				// Remove the reference to this, since the neighbor will autonomously reassign references.
				neighborElements[a].element.RemoveNeighbor(this);
			}
			neighborElements.Clear();
		}

		public SelectableBase TryGetNeighborInDirection(double inputX, double inputY, float angleTolerance = 40f)
		{
			// Degrees become radians, so the default 40 is about 0.698; a neighbor wins only if
			// strictly closer than the current best, so ties keep the earlier entry and nothing
			// within tolerance returns null.
			var tolerance = angleTolerance * Math.PI / 180f;
			var bestAngle = tolerance;
			SelectableBase newElement = null;

			foreach(var e in neighborElements) {
				var inputAngle = Math.Atan2(inputY, inputX);
				// The second term shifts the target a full turn toward the input's sign to handle
				// wrap-around: input straight down is -π/2 and a grid link at 270° is 3π/2, a
				// direct gap of 2π but a gap of 0 after shifting by -2π.
				var angle = Math.Min(Math.Abs(inputAngle - e.targetAngle), Math.Abs(inputAngle - (e.targetAngle + Math.PI * 2f * Math.Sign(inputAngle))));
				if(angle < bestAngle) {
					bestAngle = angle;
					newElement = e.element;
				}
			}
			return newElement;
		}

		// For cursors to specify OnSelect() is actually complete, e.g. for holding a button to choose a card in Gambit.
		public virtual void OnSelectReleased(MenuCursor cursorOverThis) { }

		public static void NeighborSelectablesInSequence(SelectableBase[] selectables, Vector2 increaseDirection)
		{
			// Only enabled selectables are linked; disabled ones are skipped and keep whatever
			// links they had. With increaseDirection down, each element's next is at -90° and its
			// previous at +90°.
			var elements = selectables.Where(s => s.enabled).ToArray();
			for(int i = 0; i < elements.Length; i++) {
				elements[i].ClearNeighbors();
				if(i > 0)
					elements[i].AddNeighbor(new NavigableElement(-increaseDirection.x, -increaseDirection.y, elements[i - 1]));
				if(i < elements.Length - 1)
					elements[i].AddNeighbor(new NavigableElement(increaseDirection.x, increaseDirection.y, elements[i + 1]));
			}
		}
		public static void NeighborSelectablesInGrid(SelectableBase[] selectables, Vector3 rightDir, Vector3 upDir, float angleTolerance = 5f)
		{
			// Each element searches earlier entries, nearest in array order first, for one toward
			// -rightDir (linked at 180°) and one toward upDir (90°), then later entries for
			// rightDir (0°) and -upDir (270°); the first match in list order wins, not the nearest
			// by distance.
			for(int a = 0; a < selectables.Length; a++) {
				bool
					foundLeft = false, foundRight = false,
					foundUp = false, foundDown = false;
				for(int b = a - 1; b >= 0; b--) {
					if(!foundLeft && CheckForGridNeighbor(selectables[a], selectables[b], -rightDir, angleTolerance)) {
						selectables[a].AddNeighbor(new NavigableElement(180f, selectables[b]));
						foundLeft = true;
					} else if(!foundDown && CheckForGridNeighbor(selectables[a], selectables[b], upDir, angleTolerance)) {
						selectables[a].AddNeighbor(new NavigableElement(90f, selectables[b]));
						foundDown = true;
					}
					if(foundLeft && foundDown) break;
				}
				for(int b = a + 1; b < selectables.Length; b++) {
					if(!foundRight && CheckForGridNeighbor(selectables[a], selectables[b], rightDir, angleTolerance)) {
						selectables[a].AddNeighbor(new NavigableElement(0f, selectables[b]));
						foundRight = true;
					} else if(!foundUp && CheckForGridNeighbor(selectables[a], selectables[b], -upDir, angleTolerance)) {
						selectables[a].AddNeighbor(new NavigableElement(270f, selectables[b]));
						foundUp = true;
					}
					if(foundRight && foundUp) break;
				}
			}
		}

		private static bool CheckForGridNeighbor(SelectableBase current, SelectableBase target, Vector3 targetDirection, float angleTolerance)
		{
			var difference = target.Position - current.Position;
			// Vector3.Angle returns degrees, so the tolerance is in degrees; with the default 5 a
			// candidate must lie almost exactly along the axis.
			var angle = Vector3.Angle(difference, targetDirection);
			return angle < angleTolerance;
		}

		[Serializable]
		public struct NavigableElement
		{
			public double targetAngle;
			public SelectableBase element;
			/// <summary>
			/// Despite the parameter names, these are x and y components of a direction; the angle
			/// is their atan2 in radians, e.g. (0, -1) gives -π/2.
			/// </summary>
			public NavigableElement(double targetDegreesX, double targetDegreesY, SelectableBase element)
			{
				targetAngle = Math.Atan2(targetDegreesY, targetDegreesX);
				this.element = element;
			}
			public NavigableElement(double targetDegrees, SelectableBase element)
			{
				// The factor is π/180, so 90 degrees becomes about 1.571 radians.
				targetAngle = 0.017453293f * targetDegrees;
				this.element = element;
			}
		}
	}
}
