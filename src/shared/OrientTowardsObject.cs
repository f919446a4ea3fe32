/*
 * Each LateUpdate turns the object toward target, using up as the look frame's up, then multiplies
 * in the rotation it had at Start, which stays a fixed offset from that facing. With a Rigidbody
 * set, the rotation goes through MoveRotation.
 */
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Make this object look at another object. Good for billboarding.
    /// </summary>
    public class OrientTowardsObject : MonoBehaviour
    {
        [SerializeField]
        public Transform target;

        [SerializeField, Tooltip("By default, which global direction is up for this object?")]
        Vector3 up;

        [SerializeField, Tooltip("Manipulating Rigidbodies should be faster than manipulating Transforms, so include this object's Rigidbody, if present.")]
        Rigidbody myRigidbody;

        Quaternion initialRotation;

        public void Start()
        {
            // Captured once; for example, a start rotation of 90° about Y keeps the object turned
            // that far from pointing straight at target.
            initialRotation = myRigidbody != null ? myRigidbody.rotation : transform.rotation;
        }

        public void LateUpdate()
        {
            if (myRigidbody != null)
            {
                myRigidbody.MoveRotation(Quaternion.LookRotation(target.position - myRigidbody.position, up) * initialRotation);
            }
            else
            {
                transform.rotation = Quaternion.LookRotation(target.position - transform.position, up) * initialRotation;
            }
        }
    }
}
