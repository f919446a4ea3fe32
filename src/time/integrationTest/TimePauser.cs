/*
 * Applies a scripted list of pause and unpause steps, one at a time from the front of the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace time.integrationTest
{
	public class TimePauser : MonoBehaviour
	{
		[SerializeField]
		List<PauseChange> pauseChanges;

		// Update is called once per frame
		public void Update()
		{
			if (pauseChanges.Count == 0)
			{
				return;
			}
			// Only the front entry counts down, so the delays are relative: entries of 1 and 2
			// fire at about 1 and 3 seconds.
			pauseChanges[0].timeUntilChange -= Time.deltaTimeNoPause;
			if (pauseChanges[0].timeUntilChange < 0)
			{
				bool pauseState = pauseChanges[0].shouldPauseOnChange;
				if (pauseState)
				{
					Time.Pause();
				}
				else
				{
					Time.Unpause();
				}
				pauseChanges.RemoveAt(0);
			}
		}

		[System.Serializable]
		public class PauseChange
		{
			public float timeUntilChange;
			public bool shouldPauseOnChange;
		}
	}
}
