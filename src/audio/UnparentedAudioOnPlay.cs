/*
 * When played, detaches from its parent and destroys its GameObject 0.01 seconds after
 * AudioDuration.
 */
using core;
using UnityEngine;

namespace audio
{
	public class UnparentedAudioOnPlay : AudioPlayer
	{
		public override void Play(float fadeInTime = 0)
		{
			base.Play(fadeInTime);
			transform.SetParent(null);
			StartCoroutine(shared.Coroutines.DoIn(AudioDuration.Value + 0.01f, new Callbacks.Void(() => Destroy(gameObject))));
		}
	}
}
