/*
 * After timeToChange seconds, recolors the renderer's main texture to targetColor. It then
 * destroys this component, so the recolor happens only once.
 */
using time;
using UnityEngine;

namespace extension.integrationTest
{
	public class ColorChanger : MonoBehaviour
	{
		[SerializeField]
		private float timeToChange;
		
		[SerializeField]
		private Color targetColor;
		
		[SerializeField]
		private MeshRenderer rendererWithMaterialToChange;

		public void Update ()
		{
			timeToChange -= time.Time.deltaTime;
			
			if (timeToChange < 0)
			{
				rendererWithMaterialToChange.RecolorMainTexture (targetColor);
				
				Destroy (this);
			}
		}
	}
}
