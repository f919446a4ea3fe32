namespace core.yaml
{
    /// <summary>
    /// A vector as data files write it: X, Y and Z by name.
    /// </summary>
    public class Vector3
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public UnityEngine.Vector3 ToVec3()
        {
            return new UnityEngine.Vector3(X, Y, Z);
        }
    }
}
