/*
 * Shows a sequence of face tags, each held for its duration. It copies the face renderer's second
 * and third material names into public fields so they can be inspected.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace player.integrationTest
{
	public class PlayerFaceAnimatorTester : PlayerFaceAnimator
	{
		[SerializeField]
		private List<TagState> tagStates;
		public string eyeMatName;
		public string mouthMatName;
		private Renderer faceRenderer;

		// Start is called before the first frame update
		public void Start()
		{
			Initialize();
			faceRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
			if (tagStates.Count > 0)
			{
				ChangeTag(tagStates[0].Tag);
			}
		}

		// Update is called once per frame
		public void Update()
		{
			if (tagStates.Count == 0)
			{
				return;
			}
			// Only the front entry's duration counts down. Once it drops below zero, the next tag
			// is applied, and the overshoot from that frame is not carried over.
			tagStates[0].Duration -= time.Time.deltaTime;
			if (tagStates[0].Duration < 0)
			{
				tagStates.RemoveAt(0);
				if (tagStates.Count > 0)
				{
					ChangeTag(tagStates[0].Tag);
				}
			}
			eyeMatName = faceRenderer.materials[1].name;
			mouthMatName = faceRenderer.materials[2].name;
		}

		[Serializable]
		public class TagState
		{
			public string Tag;
			public float Duration;
		}
	}
}
