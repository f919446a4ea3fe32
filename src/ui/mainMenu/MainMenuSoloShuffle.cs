/*
 * Cycles an audio parameter through the numbers 0 to 10 in shuffled order, changing it every 32
 * beats. Awake starts the timer 8 beats in, so the first change comes after 24 beats, and Update
 * subtracts one tick instead of resetting, so leftover time carries over.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ui.mainMenu
{
	public class MainMenuSoloShuffle : MonoBehaviour
	{
		static readonly float secondsPerBeat_c = 0.46153846f;

		static readonly float secondsPerTick_c = secondsPerBeat_c * 32;

		List<int> soloIndices;

		int currentSoloIndex = 0;

		float lifetime;

		[SerializeField] audio.AudioPlayer targetAudioPlayer = null;

		public void Awake()
		{
			soloIndices = new List<int>();

			for(int i = 0; i < 11; i++ )
			{
				soloIndices.Add(i);
			}

			soloIndices.Shuffle();

			lifetime = secondsPerBeat_c * 8;
		}

		public void Update()
		{
			lifetime += time.Time.deltaTime;

			if(lifetime > secondsPerTick_c)
			{
				currentSoloIndex++;
				if(currentSoloIndex >= soloIndices.Count)
				{
					currentSoloIndex = 0;
				}

				targetAudioPlayer.SetParameter("SoloIndex", soloIndices[currentSoloIndex]);

				lifetime -= secondsPerTick_c;
			}
		}
	}
}
