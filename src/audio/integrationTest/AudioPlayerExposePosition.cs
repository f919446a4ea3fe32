/*
 * Delays an audio event's playback by playIn seconds and sets the listed parameters to one on
 * Start. After playback starts, it records the event's timeline position each late frame so a test
 * can read the positions back by index. Update counts playIn down and calls Play on the frame the
 * countdown crosses zero. LateUpdate does nothing until that countdown has run out.
 */
using System;
using System.Collections.Generic;
using audio;
using FMOD.Studio;
using UnityEngine;
using time;

namespace audio.integrationTest
{
	public class AudioPlayerExposePosition : AudioPlayer
	{
		[SerializeField]
		private float playIn;
		
		[SerializeField]
		private List <string> parametersToSetToOne;
		
		public List <int> playbackPositions = new List<int>();

		public void Start ()
		{
			for (int i = 0; i < parametersToSetToOne.Count; i++)
			{
				SetParameter (parametersToSetToOne [i], 1);
			}
		}
		
		public void Update ()
		{
			// Play fires only on the frame playIn drops from positive to zero or below. For
			// example, playIn 0.05 with deltaTime 0.1 triggers it; a starting value of zero or
			// less never plays.
			if ((playIn > 0) && (playIn - time.Time.deltaTime <= 0))
			{
				Play (0);
			}
			
			playIn -= time.Time.deltaTime;
		}
		
		public override void LateUpdate ()
		{
			if (playIn > 0)
			{
				return;
			}
			
			base.LateUpdate ();
			
			int position = -1;
			
			if (audioEventInstance != null)
			{
				audioEventInstance.getTimelinePosition (out position);
			
				playbackPositions.Add (position);
			}
		}
		
		public int GetPlaybackPosition (int index)
		{
			// Negative indices and indices at or past the recorded count raise ArgumentException
			// instead of the list's own exception.
			if (index >= playbackPositions.Count || index < 0)
			{
				throw new ArgumentException ("Index of " + index + " is out of range.");
			}
			
			return this.playbackPositions [index];
		}
	}
}
