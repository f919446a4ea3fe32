/*
 * Assigns a configured velocity to a Rigidbody when Initialize is called.
 */
using UnityEngine;

namespace shared.initialize
{
    public class ApplyVelocityOnStart : MonoBehaviour, IInitializeMyself
    {
        [SerializeField] private Rigidbody myRigidbody;
        [SerializeField] private Vector3 velocity;

        public void Initialize()
        {
            myRigidbody.velocity = velocity;
        }
    }
}
