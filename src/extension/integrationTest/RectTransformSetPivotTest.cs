/*
 * Sets the target's pivot on Start, then applies a fixed Euler rotation once rotationDelay runs
 * out. The delay keeps counting down, so the same rotation is reassigned every frame after that.
 */
using extension;
using UnityEngine;
using UnityEngine.UI;

namespace extension.integrationTest
{
	public class RectTransformSetPivotTest : MonoBehaviour
	{
		[SerializeField]
		private RectTransform target;
		
		[SerializeField]
		private Vector2 newPivot;
		
		[SerializeField]
		private Vector3 newRotationEuler;
		
		[SerializeField]
		private float rotationDelay;

		public void Start ()
		{
			target.SetPivot (newPivot);
		}

		public void Update ()
		{
			rotationDelay -= time.Time.deltaTime;
			
			if (rotationDelay < 0)
			{
				target.transform.rotation = Quaternion.Euler (newRotationEuler);
			}
		}
	}
}
