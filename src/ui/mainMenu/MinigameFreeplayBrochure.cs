/*
 * Animates a selectable brochure card: on highlight it lifts and grows slightly, and on
 * unhighlight it returns. Initialize stores the start position and current scale. Each handler
 * first stops every coroutine this object recorded, so old and new animations never run together,
 * and targets are always measured from the stored values rather than the current pose.
 */
using System;
using UnityEngine;
using core;
using shared;
using System.Collections.Generic;

namespace ui.mainMenu
{
	public class MinigameFreeplayBrochure : SelectableCallback
	{
		List<Coroutine> activeCoroutines = new List<Coroutine>();

		Vector3 initialPos;
		Vector3 initialScale;

		public void Initialize(Vector3 initialPosition, OnSelectCallback onSelect, OnHighlightChange onHighlight, OnHighlightChange onUnhighlight, Callbacks.Void onDisable, params string[] additionalParams)
		{
			// Base initialization runs first; the stored scale is whatever the transform holds at
			// this call.
			Initialize(onSelect, onHighlight, onUnhighlight, onDisable, additionalParams);
			initialPos = initialPosition;
			initialScale = this.transform.localScale;
			this.transform.position = initialPosition;
		}

		public override void OnHighlight(MenuCursor cursorOverThis)
		{
			int i;
			for (i = activeCoroutines.Count - 1; i >= 0; i--)
			{
				StopCoroutine(activeCoroutines[i]);
				activeCoroutines.RemoveAt(i);
			}

			// Rises 1.5 in y and 0.05 in z from the stored position and grows to 1.05 times the
			// stored scale, both over 0.3 s.
			activeCoroutines.Add( StartCoroutine( Coroutines.LerpPosition(this.transform, initialPos.AddTo(0, 1.5f, 0.05f), true, 0.3f, false, CoroutineLerps.QuadraticReverse) ) );
			activeCoroutines.Add( StartCoroutine( Coroutines.LerpScale(this.transform, initialScale * 1.05f, 0.3f, CoroutineLerps.QuadraticReverse) ) );
		}

		public override void OnUnhighlight(MenuCursor cursorOverThis)
		{
			int i;
			for (i = activeCoroutines.Count - 1; i >= 0; i--)
			{
				StopCoroutine(activeCoroutines[i]);
				activeCoroutines.RemoveAt(i);
			}

			activeCoroutines.Add( StartCoroutine( Coroutines.LerpPosition(this.transform, initialPos, true, 0.3f, false, CoroutineLerps.QuadraticReverse) ) );
			activeCoroutines.Add( StartCoroutine( Coroutines.LerpScale(this.transform, initialScale, 0.3f, CoroutineLerps.QuadraticReverse) ) );
		}
	} //End of class
} //End of namespace
