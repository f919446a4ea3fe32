/*
 * Orients a GameObject and then sets its Rigidbody velocity along that orientation. The
 * orientation comes from a reference transform's rotation, or from identity when no reference is
 * given.
 */
using UnityEngine;

namespace shared.doOnGameObject
{
    public class AddVelocityToGameObject : IDoOnGameObject
    {
        private Vector3 velocity;
        private Transform transformForRotation;

        public AddVelocityToGameObject(Vector3 velocity)
        {
            this.velocity = velocity;
        }

        public AddVelocityToGameObject(Vector3 velocity, Transform transformForRotation)
        {
            this.velocity = velocity;
            this.transformForRotation = transformForRotation;
        }

        public void DoOnGameObject(GameObject go)
        {
            // Without a reference transform the rotation is reset to identity, so velocity is
            // applied in world space.
            go.transform.rotation = transformForRotation != null ? transformForRotation.rotation : Quaternion.identity;
            // The velocity is rotated into the new facing. For example, a reference yawed 90°
            // about Y turns (0,0,1) into (1,0,0).
            go.GetComponent<Rigidbody>().velocity = go.transform.rotation * velocity;
        }
    }
}
