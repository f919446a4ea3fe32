/*
 * Selectable whose reactions are delegates passed to Initialize; a delegate left null is skipped
 * when its event fires. Unity's OnDisable also forwards to the optional disable callback.
 */
using core;

namespace ui
{
	public class SelectableCallback : SelectableBase
	{
		public delegate void OnSelectCallback(SelectableBase caller, MenuCursor cursorOverThis, params string[] additionalParams);
		private OnSelectCallback onSelect;
		public delegate void OnHighlightChange(MenuCursor cursorOverThis);
		private OnHighlightChange onHighlight, onUnhighlight;
		private Callbacks.Void onDisable;

		private string[] additionalParams;


		public void Initialize(OnSelectCallback onSelect, OnHighlightChange onHighlight = null, OnHighlightChange onUnhighlight = null, Callbacks.Void onDisable = null, params string[] additionalParams)
		{
			this.onSelect = onSelect;
			this.onHighlight = onHighlight;
			this.onUnhighlight = onUnhighlight;
			this.onDisable = onDisable;
			// A null or empty parameter list leaves any previously stored parameters in place.
			if(additionalParams != null && additionalParams.Length > 0)
				this.additionalParams = additionalParams;
		}

		public override void OnHighlight(MenuCursor cursorOverThis)
		{
			onHighlight?.Invoke(cursorOverThis);
		}

		public override void OnUnhighlight(MenuCursor cursorOverThis)
		{
			onUnhighlight?.Invoke(cursorOverThis);
		}

		public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams)
		{
			// Stored parameters take precedence; the caller's are passed only when none were
			// stored.
			onSelect?.Invoke(this, cursorOverThis, this.additionalParams ?? additionalParams);
		}

		public void OnDisable() { onDisable?.Invoke(); }
	}
}
