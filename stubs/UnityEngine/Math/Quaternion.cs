// Stand-in for Unity's UnityEngine.Quaternion: rotations in Unity's left-handed space (Euler degrees applied Z, X, then Y).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 1e-6f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public Quaternion normalized
        {
            get
            {
                float mag = (float)Math.Sqrt(Dot(this, this));
                return mag < Mathf.Epsilon ? identity : new Quaternion(x / mag, y / mag, z / mag, w / mag);
            }
        }

        /// <summary>Euler angles in degrees, each in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get => ToEuler(this);
            set => this = Euler(value);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < Vector3.kEpsilon) return identity;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half) / mag;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        /// <summary>Rotates z degrees around the z axis, then x around the x axis, then y around the y axis.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Inverse(Quaternion q)
        {
            float sqr = Dot(q, q);
            if (sqr < Mathf.Epsilon) return identity;
            return new Quaternion(-q.x / sqr, -q.y / sqr, -q.z / sqr, q.w / sqr);
        }

        /// <summary>A rotation whose forward (z) is 'forward' and whose up is as close to 'upwards' as it can be.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            // A zero forward gives the identity here with nothing logged, unlike Unity, which also
            // logs that the look rotation viewing vector is zero.
            if (f == Vector3.zero) return identity;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-12f) return FromToRotation(Vector3.forward, f);
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = fromDirection.normalized;
            Vector3 to = toDirection.normalized;
            if (from == Vector3.zero || to == Vector3.zero) return identity;
            float dot = Vector3.Dot(from, to);
            if (dot < -1f + 1e-6f)
            {
                Vector3 axis = Vector3.Cross(Math.Abs(from.x) < 0.9f ? Vector3.right : Vector3.up, from);
                return AngleAxis(180f, axis);
            }
            Vector3 c = Vector3.Cross(from, to);
            return new Quaternion(c.x, c.y, c.z, 1f + dot).normalized;
        }

        /// <summary>Angle in degrees (0..180) between two rotations.</summary>
        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return dot > 1f - kEpsilon ? 0f : (float)(Math.Acos(dot) * 2.0 * (180.0 / Math.PI));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            double dot = Dot(a, b);
            if (dot < 0.0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            if (dot > 0.9995)
            {
                return LerpUnclamped(a, b, t);
            }
            double theta = Math.Acos(Math.Min(dot, 1.0));
            double sin = Math.Sin(theta);
            float wa = (float)(Math.Sin((1.0 - t) * theta) / sin);
            float wb = (float)(Math.Sin(t * theta) / sin);
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb).normalized;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        /// <summary>Equal when the rotations are (nearly) the same, as in Unity.</summary>
        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 1f - kEpsilon;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion && Equals((Quaternion)other);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(" + x.ToString("F1", c) + ", " + y.ToString("F1", c) + ", " + z.ToString("F1", c) + ", " + w.ToString("F1", c) + ")";
        }

        // The rotation whose matrix has the columns r, u, f (orthonormal).
        private static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
        {
            double m00 = r.x, m01 = u.x, m02 = f.x;
            double m10 = r.y, m11 = u.y, m12 = f.y;
            double m20 = r.z, m21 = u.z, m22 = f.z;
            double trace = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (trace > 0.0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw).normalized;
        }

        // Angles of the rotation R = Ry * Rx * Rz, in degrees.
        private static Vector3 ToEuler(Quaternion q)
        {
            q = q.normalized;
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double m02 = 2.0 * (x * z + w * y);
            double m10 = 2.0 * (x * y + w * z);
            double m11 = 1.0 - 2.0 * (x * x + z * z);
            double m12 = 2.0 * (y * z - w * x);
            double m22 = 1.0 - 2.0 * (x * x + y * y);
            double ex, ey, ez;
            if (Math.Abs(m12) < 0.999999)
            {
                ex = Math.Asin(-m12);
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            else
            {
                double m00 = 1.0 - 2.0 * (y * y + z * z);
                double m20 = 2.0 * (x * z - w * y);
                ex = m12 < 0.0 ? Math.PI / 2.0 : -Math.PI / 2.0;
                ey = Math.Atan2(-m20, m00);
                ez = 0.0;
            }
            const double toDeg = 180.0 / Math.PI;
            return new Vector3(MakePositive(ex * toDeg), MakePositive(ey * toDeg), MakePositive(ez * toDeg));
        }

        private static float MakePositive(double degrees)
        {
            const double flip = 0.0001 * (180.0 / Math.PI);
            if (degrees < -flip) degrees += 360.0;
            else if (degrees > 360.0 - flip) degrees -= 360.0;
            return (float)(degrees + 0.0);
        }
    }
}
