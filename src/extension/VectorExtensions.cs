namespace UnityEngine
{
    /// <summary>
    /// Per-axis arithmetic on vectors, returning new values; the vector itself is a copy and
    /// stays as it was.
    /// </summary>
    public static class VectorExtensions
    {
        public static Vector2 MultiplyBy(this Vector2 vector, float x, float y)
        {
            return new Vector2(vector.x * x, vector.y * y);
        }

        public static Vector2 MultiplyBy(this Vector2 vector, Vector2 scale)
        {
            return vector.MultiplyBy(scale.x, scale.y);
        }

        /// <summary>
        /// z defaults to 1, so MultiplyBy(-1, 1) mirrors only x.
        /// </summary>
        public static Vector3 MultiplyBy(this Vector3 vector, float x, float y, float z = 1f)
        {
            return new Vector3(vector.x * x, vector.y * y, vector.z * z);
        }

        public static Vector3 MultiplyBy(this Vector3 vector, Vector3 scale)
        {
            return vector.MultiplyBy(scale.x, scale.y, scale.z);
        }

        public static Vector2 AddTo(this Vector2 vector, float x = 0f, float y = 0f)
        {
            return new Vector2(vector.x + x, vector.y + y);
        }

        public static Vector3 AddTo(this Vector3 vector, float x = 0f, float y = 0f, float z = 0f)
        {
            return new Vector3(vector.x + x, vector.y + y, vector.z + z);
        }
    }
}
