/*
 * On Awake, constructs a CurrentAudioMasterDefault and discards the reference, so any effect comes
 * from its constructor.
 */
using UnityEngine;

namespace audio.integrationTest
{
	public class CurrentAudioMasterDummy : MonoBehaviour
	{
		public void Awake ()
		{
			new CurrentAudioMasterDefault ();
		}
	}
}
