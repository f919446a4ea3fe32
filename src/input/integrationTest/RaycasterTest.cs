/*
 * Builds a raycaster on this transform that classifies hit objects by the sign of their Int
 * component. After a delay it colors the renderer every frame with the result: green for true, red
 * for false and black when there is no result. When a default vector is set, it also evaluates the
 * vector form of Evaluate and moves every child to this position plus the returned offset.
 */
using shared.objectWith;
using UnityEngine;

namespace input.integrationTest
{
  public class RaycasterTest : MonoBehaviour
  {
    [SerializeField] private Renderer myRenderer;
    [SerializeField] private Vector3[] rays;
    [SerializeField] private float delay;
    [SerializeField][Tooltip("Used for tests that require the Vector3 version of Evaluate. If zero, that version isn't used.")] private Vector3 defaultVector;
    [SerializeField][Tooltip("If this is nonzero, only rays[0] is considered and more rays are added at intervals of rayAngle. The below fields are only needed in that case.")] private int numRaysPerSide;
    [SerializeField] private float rayAngle;
    [SerializeField] private Vector3 upAxis;

    private ai.Raycaster rayCaster;
    
    public void Start()
    {
      // Objects with a positive value count as one outcome and objects with a negative value as
      // the other. Objects without an Int, or with a value of zero, match neither.
      rayCaster = new ai.Raycaster(this.transform,
        (GameObject go) => go.GetComponent<Int>() != null && go.GetComponent<Int>().Value > 0,
        (GameObject go) => go.GetComponent<Int>() != null && go.GetComponent<Int>().Value < 0);
      if (numRaysPerSide > 0)
      {
        // In fan mode only rays[0] is used, and its length sets the length of every added ray.
        rayCaster.AddRays(Vector3.zero, rays[0], upAxis, numRaysPerSide, rayAngle, rays[0].magnitude);
      }
      else
      {
        for (int i = 0; i < rays.Length; i++)
        {
          rayCaster.AddRay(Vector3.zero, rays[i], rays[i].magnitude);
        }
      }
    }
    
    public void Update()
    {
      delay -= Time.deltaTime;
      if (delay < 0f)
      {
        GameObject[] go;
        bool? result = rayCaster.Evaluate(out go);
        myRenderer.RecolorMainTexture(!result.HasValue ? Color.black : result.Value ? Color.green : Color.red);
        if (defaultVector != Vector3.zero)
        {
          Vector3 overloadResult = rayCaster.Evaluate(defaultVector, 1f, 1f);
          for (int i = 0; i < transform.childCount; i++)
          {
            transform.GetChild(i).position = transform.position + overloadResult;
          }
        }
      }
    }
  }
}
