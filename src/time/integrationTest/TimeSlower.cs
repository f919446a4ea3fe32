/*
 * Steps the shared time scale through a scripted list, each change waiting its delay after the
 * previous one. The scale captured in Awake is restored when the component is disabled or
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace time.integrationTest
{
	public class TimeSlower : MonoBehaviour
	{
		[SerializeField]
		List<TimeScaleChange> timeScales;

		private float originalTimescale;

		public void Awake()
		{
			originalTimescale = Time.timeScale;
		}

		// Update is called once per frame
		public void Update()
		{
			if (timeScales.Count == 0)
			{
				return;
			}
			// Delays are relative: entries (1 → 0.5) and (2 → 2) set 0.5 at about 1 s and 2 at
			// about 3 s, counted on the non-paused clock.
			timeScales[0].timeUntilChange -= Time.deltaTimeNoPause;
			if (timeScales[0].timeUntilChange < 0)
			{
				float newTimeScale = timeScales[0].timeScaleForChange;
				Time.timeScale = newTimeScale;
				timeScales.RemoveAt(0);
			}
		}

		public void OnDestroy()
		{
			Time.timeScale = originalTimescale;
		}

		public void OnDisable()
		{
			Time.timeScale = originalTimescale;
		}

		[System.Serializable]
		public class TimeScaleChange
		{
			[Tooltip("This is non-dilated time.")]
			public float timeUntilChange;
			public float timeScaleForChange;
		}
	}
}
