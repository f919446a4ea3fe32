/*
 * After each frame's updates, zeroes the local z of this object's RectTransform while keeping x
 * and y, holding it on its canvas plane.
 */
namespace minigame.BobsledRunGame
{
	using UnityEngine;

	public class NoZ2D : MonoBehaviour
    {
        private RectTransform myRT;

		public void Start()
		{
            this.myRT = this.GetComponent<RectTransform>();
        }

		public void LateUpdate()
		{
            this.myRT.localPosition = this.myRT.localPosition.MultiplyBy(1f, 1f, 0f);
		}
	}
}
