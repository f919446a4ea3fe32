/*
 * Puts the canvas in screen-space-camera mode at the serialized plane distance. It uses the camera
 * held by the nearest objectWith Camera component in its parents, or else any one found in the
 * scene.
 */
using UnityEngine;
using core;
using objectWithComponent = shared.objectWith;

namespace ui
{
    public class FindCameraForCanvas : MonoBehaviour
    {
        [SerializeField] private Canvas targetCanvas;
        [SerializeField] private float planeDistance;

        public void Start()
        {
            objectWithComponent.Camera camera = gameObject.GetComponentInParent<objectWithComponent.Camera>();
            if (camera == null)
            {
                camera = FindObjectOfType<objectWithComponent.Camera>();
            }

            targetCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            targetCanvas.worldCamera = camera.Value;
            targetCanvas.planeDistance = planeDistance;
        }
    }
}
