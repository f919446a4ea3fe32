namespace UnityEngine
{
    public static class RigidbodyExtensions
    {
        /// <summary>
        /// Gives the target object this body's settings (mass, drag, angular drag, gravity,
        /// kinematic, constraints), adding a Rigidbody to it when it has none; its velocity is kept.
        /// </summary>
        public static Rigidbody CopyTo(this Rigidbody source, GameObject target)
        {
            Rigidbody copy = target.GetComponent<Rigidbody>();
            if (copy == null)
            {
                copy = target.AddComponent<Rigidbody>();
            }
            copy.mass = source.mass;
            copy.drag = source.drag;
            copy.angularDrag = source.angularDrag;
            copy.useGravity = source.useGravity;
            copy.isKinematic = source.isKinematic;
            copy.constraints = source.constraints;
            return copy;
        }
    }
}
