/*
 * Places a set of RectTransforms at even intervals across a target RectTransform's area. Each
 * concrete spacer only chooses which objects to space. SpaceNestedObjects then works out a start
 * point and a span from the target's size, pivot and anchors, widened by a parent's size if one is
 * set, and puts each object at a fraction of that span. Either axis can be pinned to a fixed
 * position instead.
 */
using System.Linq;
using UnityEngine;

namespace ui.evenSpacer {
	public abstract class EvenSpacerBase : MonoBehaviour {
		[SerializeField]
		private RectTransform targetBounds;

		[SerializeField][Tooltip("Something to do with non-default anchors, but I'm not sure what. If spacing is weird, specify a fully stretched or fully centered parent here.")]
		private RectTransform parentBounds;

		[SerializeField]
		private bool shouldLockX;
		[SerializeField]
		private bool shouldLockY;
		[SerializeField]
		private Vector2 lockedPosition;

		[SerializeField][Tooltip("If true, there will not be a buffer on the sides of the spaced objects.")]
		private bool shouldNotAddSpace;

		[SerializeField][Tooltip("By default, all RectTransforms under this object are spaced. Set this to true to only consider RectTransforms that are immediate children.")]
		private bool shouldRestrictToImmediateChildren;

		#region LOGIC METHODS
		protected abstract RectTransform[] GetObjectsToSpace();

		/// <summary>
		/// Filters on the Graphic being enabled, not on its GameObject, and ignores
		/// shouldRestrictToImmediateChildren.
		/// </summary>
		protected RectTransform[] GetActiveChildrenUI<T>() where T : UnityEngine.UI.Graphic {
			return gameObject.GetComponentsInChildren<T>().Where((T t) => { return t.enabled; }).Select((T t) => { return t.rectTransform; }).ToArray();
		}

		protected RectTransform[] GetActiveChildren<T>() where T : Component {
			// In this mode the filter is by RectTransform, not by T, so any active immediate child
			// counts.
			if(shouldRestrictToImmediateChildren) {
				return GetActiveChildenNonrecursive<RectTransform>();
			}
			else {
				var allActiveChildren = gameObject.GetComponentsInChildren<T>().Where((T t) => { return t.gameObject.activeSelf && t.gameObject != gameObject; });
				return allActiveChildren.Select((T t) => { return t.gameObject.GetComponentOrThrow<RectTransform>(); }).ToArray();
			}
		}

		protected RectTransform[] GetActiveChildenNonrecursive<T>() where T : Component {
			var activeRts = new System.Collections.Generic.List<RectTransform>();
			for(int i = 0; i < transform.childCount; i++) {
				var rtComp = transform.GetChild(i).GetComponent<T>();
				if(rtComp != null && rtComp.gameObject.activeSelf) {
					activeRts.Add(rtComp.gameObject.GetComponentOrThrow<RectTransform>());
				}
			}

			return activeRts.ToArray();
		}

		public void SpaceNestedObjects() {
			var activeChildrenRts = GetObjectsToSpace();
			// Anchor span as a fraction of the parent, 0 when both anchors meet; it sets how much
			// of the parent's size is added to the start point and the span.
			var targetBoundPercentX = (targetBounds.anchorMax.x - targetBounds.anchorMin.x);
			var targetBoundPercentY = (targetBounds.anchorMax.y - targetBounds.anchorMin.y);

			// NOTE: Can't handle 0 anchors, like if the bounds is stretched across the screen. In those cases, make the parent bounds fully stretched and this fully centered
			var unitParentBounds = (parentBounds != null) ? new Vector2(parentBounds.rect.width, parentBounds.rect.height) : Vector2.zero;
			// Anyway, you can just use rect.x/y, but they seem to be the negative bottom left corner offset
			var bottomLeftCornerOffset = targetBounds.rect.center + targetBounds.sizeDelta.MultiplyBy(new Vector2(targetBounds.pivot.x - 0.5f, targetBounds.pivot.y - 0.5f));
			var bottomLeftCorner = targetBounds.sizeDelta / 2f + unitParentBounds.MultiplyBy(targetBoundPercentX * 0.5f, targetBoundPercentY * 0.5f);
			// With shouldNotAddSpace, the first and last objects are moved in by half their size
			// so their edges meet the bounds instead of gaps. This needs at least one object,
			// since First and Last require a non-empty array.
			var addingPosition = new Vector2(
				shouldLockX ? lockedPosition.x : bottomLeftCornerOffset.x - bottomLeftCorner.x + (shouldNotAddSpace ? activeChildrenRts.First().sizeDelta.x / 2f : 0f),
				shouldLockY ? lockedPosition.y : -bottomLeftCornerOffset.y + bottomLeftCorner.y - (shouldNotAddSpace ? activeChildrenRts.First().sizeDelta.y / 2f : 0f)
			);

			var totalChildrenWidth = targetBounds.sizeDelta.x - (shouldNotAddSpace ? activeChildrenRts.Last().sizeDelta.x : 0f);
			var totalChildrenHeight = -targetBounds.sizeDelta.y + (shouldNotAddSpace ? activeChildrenRts.Last().sizeDelta.y : 0f);
			var lerpUnit = new Vector2(
				shouldLockX ? 0f : (totalChildrenWidth) + unitParentBounds.x * targetBoundPercentX,
				shouldLockY ? 0f : (totalChildrenHeight) - unitParentBounds.y * targetBoundPercentY
			);
			// Worked case: a centered target with pivot 0.5, point anchors, no parent and size
			// (300, 100) starts at (-150, 50) with span (300, -100). Three spaced objects sit at
			// fractions 1/4, 2/4 and 3/4, giving (-75, 25), (0, 0) and (75, -25); without spacing
			// they sit at 0, 1/2 and 1. A single object is centered at 1/2.
			for(int i = 0; i < activeChildrenRts.Length; i++) {
				var percentageToShow = (activeChildrenRts.Length < 2) ? 0.5f : (((float)i + (shouldNotAddSpace ? 0 : 1)) / (activeChildrenRts.Length + (shouldNotAddSpace ? -1f : 1f)));
				var newPosition = addingPosition + (lerpUnit * percentageToShow);
				activeChildrenRts[i].anchoredPosition = newPosition;
			}
		}
		#endregion
	}

	#region SPACERS
	public class RectTransformEvenSpacer : EvenSpacerBase {
		protected override RectTransform[] GetObjectsToSpace() {
			return GetActiveChildren<RectTransform>();
		}
	}

	public class SelectableEvenSpacer : EvenSpacerBase {
		protected override RectTransform[] GetObjectsToSpace() {
			return GetActiveChildren<SelectableBase>();
		}
	}

	/// <summary>
	/// Spaces enabled Text components at any depth.
	/// </summary>
	public class TextEvenSpacer : EvenSpacerBase {
		protected override RectTransform[] GetObjectsToSpace() {
			return GetActiveChildrenUI<UnityEngine.UI.Text>();
		}
	}
	#endregion
}
