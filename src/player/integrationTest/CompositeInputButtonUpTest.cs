using UnityEngine;
using UnityEngine.UI;

namespace player.integrationTest
{

	public class CompositeInputButtonUpTest : MonoBehaviour
	{
		/// <summary>
		/// If any pixels are wrong, the first is output here. (Remember: Unity Texture coordinates are from bottom-left.)
		/// </summary>
		[Tooltip("If any pixels are wrong, the first is output here. (Remember: Unity Texture coordinates are from bottom-left.)")]
		public Vector2 wrongPixel = new Vector2(-1, -1);

		[SerializeField]
		private float delay;
		[SerializeField]
		private RawImage inputAndOutput;
		[SerializeField]
		private RawImage target;

		// Update is called once per frame
		public void Update()
		{
			// The delay counts down each frame, and this fires only on the frame it crosses zero;
			// a delay that starts at zero or below never runs the check.
			if (delay > 0 && delay - time.Time.deltaTime <= 0)
			{
				Texture inputTexture = inputAndOutput.mainTexture;
				Texture2D buttonUpOutput = CompositeInputIconGenerator.CreateButtonUpTexture(inputTexture as Texture2D, 2, 64);
				inputAndOutput.texture = buttonUpOutput;

				Color32[] buttonUpOutputPixels = buttonUpOutput.GetPixels32();
				Texture2D texture = target.texture as Texture2D;
				// Note: This is extremely inefficient, but as this is only for testing that shouldn't be a problem.
				Color32[] targetTexturePixels = texture.GetPixels32();
				for (int i = 0; i < buttonUpOutputPixels.Length; i++)
				{
					// A pixel that differs only while both sides are fully transparent is not
					// counted, so the colour of invisible pixels does not matter.
					if (!buttonUpOutputPixels[i].EqualsColor(targetTexturePixels[i], true))
					{
						if ( targetTexturePixels[i].a > 0 || buttonUpOutputPixels[i].a > 0)
						{
							// The pixel array is row-major from the bottom row, so index 130 in a
							// 64-wide texture gives (2, 2).
							wrongPixel = new Vector2(i % buttonUpOutput.width, i / buttonUpOutput.width);
							break;
						}
					}
				}
			}
			delay -= time.Time.deltaTime;
		}
	}
}
