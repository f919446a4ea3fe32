using System;
using UnityEngine;

namespace player.integrationTest
{
	/// <summary>
	/// One bool parameter to set on some animators at a time after the test starts.
	/// </summary>
	[Serializable]
	public class AnimatorParam_Bool
	{
		[Tooltip("Seconds of game time after the start.")]
		public float boolTime;
		public string boolName;
		public bool boolValue;
		public Animator[] boolTargets;
	}
}
