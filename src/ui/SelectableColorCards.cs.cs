/*
 * Callback selectable that shows highlight state on its background. The inspector color is
 * captured at Start as the highlighted look, while unhighlighted or just-selected cards turn grey
 * at 90% scale. Highlight and unhighlight are sealed so the color change runs every time;
 * subclasses extend through OnStart and the Extra hooks, which run after the base callback and the
 * color change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
	// This was most practically used for our options menu, after I had a chance to mess with the aesthetics, but may be useful elsehwere.
	public class SelectableColorCards : SelectableCallback
	{
		[SerializeField, Tooltip("I'm likely only using this class for the options menu [8/13/19], and while there I'd like to use color to indicate which element is highlighted.")]
		private Image background;
		private Color backgroundColor;

		public virtual void OnStart() { /* Extension. */ }
		public void Start()
		{
			// This capture must precede the first ToggleColors(false), which overwrites the color
			// with grey.
			backgroundColor = background.color;
			ToggleColors(false);

			OnStart();
		}

		public sealed override void OnHighlight(MenuCursor cursorOverThis)
		{
			base.OnHighlight(cursorOverThis);
			ToggleColors(true);
			OnHighlightExtra(cursorOverThis);
		}
		public virtual void OnHighlightExtra(MenuCursor cursorOverThis) { /* Extension. */ }

		public sealed override void OnUnhighlight(MenuCursor cursorOverThis)
		{
			base.OnUnhighlight(cursorOverThis);
			ToggleColors(false);
			OnUnhighlightExtra(cursorOverThis);
		}
		public virtual void OnUnhighlightExtra(MenuCursor cursorOverThis) { /* Extension. */ }

		protected void ToggleColors(bool isColored)
		{
			background.color = isColored ? backgroundColor : Color.grey;
			transform.localScale = isColored ? Vector3.one : Vector3.one * 0.9f;
		}

		public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams)
		{
			base.OnSelect(cursorOverThis, additionalParams);
			// The card dims again after the select callback has run.
			ToggleColors(false);
		}
	}
}
