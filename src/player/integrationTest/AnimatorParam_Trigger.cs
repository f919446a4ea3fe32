using System;
using UnityEngine;

namespace player.integrationTest
{
	/// <summary>
	/// One trigger parameter to set on some animators at a time after the test starts.
	/// </summary>
	[Serializable]
	public class AnimatorParam_Trigger
	{
		[Tooltip("Seconds of game time after the start.")]
		public float triggerTime;
		public string triggerName;
		public Animator[] triggerTargets;
	}
}
