// Stand-in for Unity's UnityEngine.Vector3: a 3D vector in Unity's left-handed space.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public const float kEpsilon = 1e-5f;

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;

        public Vector3 normalized
        {
            get
            {
                float mag = magnitude;
                return mag > kEpsilon ? this / mag : zero;
            }
        }

        public void Normalize()
        {
            this = normalized;
        }

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
        {
            float sqr = vector.sqrMagnitude;
            if (sqr > maxLength * maxLength)
            {
                return vector * (maxLength / (float)Math.Sqrt(sqr));
            }
            return vector;
        }

        /// <summary>Unsigned angle in degrees between the two vectors (0 when either is near zero).</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            double denominator = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (denominator < 1e-15) return 0f;
            double dot = Math.Clamp(Dot(from, to) / denominator, -1.0, 1.0);
            return (float)(Math.Acos(dot) * (180.0 / Math.PI));
        }

        /// <summary>Angle in degrees, negative when the turn from 'from' to 'to' runs against 'axis'.</summary>
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            return Angle(from, to) * Mathf.Sign(Dot(axis, Cross(from, to)));
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float sqr = toTarget.sqrMagnitude;
            if (sqr == 0f || (maxDistanceDelta >= 0f && sqr <= maxDistanceDelta * maxDistanceDelta))
            {
                return target;
            }
            return current + toTarget / (float)Math.Sqrt(sqr) * maxDistanceDelta;
        }

        /// <summary>
        /// Turns current towards target by at most maxRadiansDelta, while its length moves towards the
        /// target's length by at most maxMagnitudeDelta.
        /// </summary>
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float currentLength = current.magnitude;
            float targetLength = target.magnitude;
            if (currentLength <= kEpsilon || targetLength <= kEpsilon)
            {
                return MoveTowards(current, target, maxMagnitudeDelta);
            }
            Vector3 currentDir = current / currentLength;
            Vector3 targetDir = target / targetLength;
            float dot = Dot(currentDir, targetDir);
            if (dot > 1f - kEpsilon)
            {
                return MoveTowards(current, target, maxMagnitudeDelta);
            }
            Vector3 axis;
            float angle;
            if (dot < -1f + kEpsilon)
            {
                axis = Cross(currentDir, Math.Abs(currentDir.x) < 0.9f ? right : up).normalized;
                angle = maxRadiansDelta;
            }
            else
            {
                axis = Cross(currentDir, targetDir).normalized;
                angle = Math.Min(maxRadiansDelta, (float)Math.Acos(dot));
            }
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            Vector3 rotated = currentDir * cos + Cross(axis, currentDir) * sin + axis * (Dot(axis, currentDir) * (1f - cos));
            float delta = targetLength - currentLength;
            float length = delta > 0f
                ? currentLength + Math.Min(delta, maxMagnitudeDelta)
                : currentLength - Math.Min(-delta, maxMagnitudeDelta);
            return rotated * length;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        /// <summary>Equal when closer than 1e-5, as in Unity.</summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dy = a.y - b.y;
            float dz = a.z - b.z;
            return dx * dx + dy * dy + dz * dz < kEpsilon * kEpsilon;
        }

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object other) => other is Vector3 && Equals((Vector3)other);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);

        public override string ToString() => ToString("F1");

        public string ToString(string format)
        {
            return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", " + y.ToString(format, CultureInfo.InvariantCulture)
                + ", " + z.ToString(format, CultureInfo.InvariantCulture) + ")";
        }
    }
}
