/*
 * When a body with a player component collides with this object, makes its rigidbody kinematic,
 * which stops it moving, and spawns a snow particle emitter under the player's transform.
 */
using shared;
using UnityEngine;

namespace minigame.BobsledRunGame
{
  public class SnowyBackgroundCollision : MonoBehaviour
  {
    [SerializeField]
    GameObject snowyParticleEmitterPrefab;

    public void OnCollisionEnter(Collision collision)
    {
      //Player is pushed into a snow wall
      var player = collision.gameObject.GetComponent<BobsledRunPlayer>();
      if(player != null)
      {
        var rigidbody = player.GetComponent<Rigidbody>();
        rigidbody.isKinematic = true;
        ResourceLoader.Clone(snowyParticleEmitterPrefab, player.transform);
      }
    }
  }
}
