// Stand-in for Unity's UnityEngine.Bounds: an axis-aligned box (center and extents).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public Vector3 extents
        {
            get => m_Extents;
            set => m_Extents = value;
        }

        public Vector3 size
        {
            get => m_Extents * 2f;
            set => m_Extents = value * 0.5f;
        }

        public Vector3 min
        {
            get => m_Center - m_Extents;
            set => SetMinMax(value, max);
        }

        public Vector3 max
        {
            get => m_Center + m_Extents;
            set => SetMinMax(min, value);
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        /// <summary>Inclusive of the faces.</summary>
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        /// <summary>True when the boxes overlap or touch.</summary>
        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            Vector3 otherLo = bounds.min;
            Vector3 otherHi = bounds.max;
            return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y && lo.z <= otherHi.z && hi.z >= otherLo.z;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        /// <summary>The point of the box nearest to point (point itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }

        /// <summary>Squared distance from point to the box (0 inside).</summary>
        public float SqrDistance(Vector3 point)
        {
            return (ClosestPoint(point) - point).sqrMagnitude;
        }

        public static bool operator ==(Bounds a, Bounds b) => a.center == b.center && a.extents == b.extents;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);

        public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        public override bool Equals(object other) => other is Bounds && Equals((Bounds)other);
        public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);

        public override string ToString()
        {
            return "Center: " + m_Center + ", Extents: " + m_Extents;
        }
    }
}
