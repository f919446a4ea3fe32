/*
 * Records the transform of whatever last touched this object, through 3D or 2D collisions or
 * trigger entries, so a test can read which object arrived most recently. Each new contact
 * overwrites the previous one.
 */
using UnityEngine;

namespace minigame.integrationTest
{
  public class GetTransformOnCollision : MonoBehaviour
  {
    public Transform mostRecentTransform;
    
    public void OnCollisionEnter(Collision collision)
    {
      UpdateTransform(collision.gameObject);
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
      UpdateTransform(collision.gameObject);
    }
    
    public void OnTriggerEnter(Collider collision)
    {
      UpdateTransform(collision.gameObject);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
      UpdateTransform(collision.gameObject);
    }
    
    private void UpdateTransform(GameObject other)
    {
      mostRecentTransform = other.transform;
    }
  }
}
