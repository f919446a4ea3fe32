using System;
using UnityEngine;

namespace player.integrationTest
{
	/// <summary>
	/// One float parameter to set on some animators at a time after the test starts.
	/// </summary>
	[Serializable]
	public class AnimatorParam_Float
	{
		[Tooltip("Seconds of game time after the start.")]
		public float floatTime;
		public string floatName;
		public float floatValue;
		public Animator[] floatTargets;
	}
}
