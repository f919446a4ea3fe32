/*
 * Selectable that can sit in navigation and be highlighted or selected while reacting to none of
 * it.
 */
namespace ui {
	public class SelectableNull : SelectableBase {
		public override void OnHighlight(MenuCursor cursorOverThis) { /* OMISSION. */ }

		public override void OnUnhighlight(MenuCursor cursorOverThis) { /* OMISSION. */ }

		public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams) { /* OMISSION. */ }
	}
}
