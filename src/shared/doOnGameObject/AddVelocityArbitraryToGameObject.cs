/*
 * Sets a Rigidbody's linear and angular velocity from delegates that are evaluated at the moment
 * of each call. This lets one instance give different values to every object it is used on.
 */
using UnityEngine;

namespace shared.doOnGameObject
{
    public class AddVelocityArbitraryToGameObject : IDoOnGameObject
    {
        private GetVelocity getVelocity;
        private GetVelocity getAngularVelocity;

        public AddVelocityArbitraryToGameObject(GetVelocity getVelocity, GetVelocity getAngularVelocity)
        {
            this.getVelocity = getVelocity;
            this.getAngularVelocity = getAngularVelocity;
        }

        public void DoOnGameObject(GameObject go)
        {
            var rb = go.GetComponentOrThrow<Rigidbody>();

            // A null delegate leaves that velocity as it was. The value is assigned, not added to
            // the current velocity.
            if (getVelocity != null)
            {
                rb.velocity = getVelocity();
            }

            if (getAngularVelocity != null)
            {
                rb.angularVelocity = getAngularVelocity();
            }
        }

        public delegate Vector3 GetVelocity();
    }
}
