/*
 * Counts frames while a delay runs down, then times one synchronous load of all jpg textures under
 * Test/ManyImages.
 */
using UnityEngine;

namespace shared.integrationTest
{
	public class ResourceDelayedLoaderTest : MonoBehaviour
	{
		[SerializeField]
		private time.Time myTime;
		[SerializeField]
		private float delay;
		[SerializeField]
		private UnityEngine.UI.Text frameCountOutput;
		public int frameCount;
		public float timeTakenToLoad;

		// Update is called once per frame
		public void Update()
		{
			if (delay > 0 && delay - time.Time.deltaTime <= 0)
			{
				System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
				stopwatch.Start();
				ResourceLoader.GetAll<Texture>("Test/ManyImages", "jpg");
				stopwatch.Stop();
				timeTakenToLoad = (float)(stopwatch.ElapsedTicks * 0.0000001);
			}
			else if (delay > 0)
			{
				// Frames are counted only while the delay stays positive. The load frame takes the
				// first branch, so counting stops there.
				frameCount++;
				frameCountOutput.text = "Frames: " + frameCount;
			}
			delay -= time.Time.deltaTime;
		}
	}
}
