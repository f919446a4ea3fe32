using UnityEngine;
using UnityEngine.UI;

namespace ui.integrationTest
{
	/// <summary>
	/// Automate evaluation of children images of a target - useful for verifying that UI updates are actually in sync with later in time checks.
	/// Probably can start to generalize this to more image components.
	/// </summary>
	public class CompareChildRawImages : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("After the delay, any children of this target are evaluated.")]
		private Transform target;
		[SerializeField]
		[Tooltip("Order should match the target's children.")]
		private Texture[] expectedImages;
		[SerializeField]
		private float delay;
		[SerializeField]
		[Tooltip("Output of the success or failure of evaluation of the target.")]
		public bool didSucceed;

		// Update is called once per frame
		public void Update()
		{
			if (delay > 0 && delay - time.Time.deltaTime <= 0)
			{
				CheckChildren();
			}
			delay -= time.Time.deltaTime;
		}

		private void CheckChildren()
		{
			didSucceed = true;
			RawImage[] childImages = target.GetComponentsInChildren<RawImage>();
			// A count mismatch fails the test, but the overlapping prefix is still compared.
			if (childImages.Length != expectedImages.Length)
			{
				didSucceed = false;
			}
			for (int i = 0; i < childImages.Length && i < expectedImages.Length; i++)
			{
				// Textures are compared by reference, so a child with no texture throws here.
				if (childImages[i].texture.Equals(expectedImages[i]) == false)
				{
					didSucceed = false;
				}
			}
		}
	}
}
