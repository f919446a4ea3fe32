/*
 * Selectable that ignores highlighting; selecting it destroys the cursor's object, and its own
 * object too when the inspector flag is set.
 */
using UnityEngine;

namespace ui
{
	public class SelectablePlain : SelectableBase
	{
		[SerializeField, Tooltip("This will always destroy the cursor, but it won't destroy itself unless this is enabled.")]
		private bool shouldDestroyOnSelection;

		// Definitive lifecycle methods.
		public override void OnHighlight(MenuCursor cursorOverThis) { /* OMISSION. */ }
		public override void OnUnhighlight(MenuCursor cursorOverThis) { /* OMISSION. */ }
		public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams)
		{
			// The cursor is destroyed whether or not the flag is set.
			Destroy(cursorOverThis.gameObject);
			if(shouldDestroyOnSelection)
				Destroy(this.gameObject);
		}
	}
}
