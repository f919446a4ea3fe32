// Stand-in for Unity's UnityEngine.Transform: a real hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        public bool hasChanged { get; set; }

        internal virtual Vector3 LocalPos
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Vector3 localPosition
        {
            get { return LocalPos; }
            set { LocalPos = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; hasChanged = true; }
        }

        public Vector3 position
        {
            get { return parentRef == null ? LocalPos : parentRef.TransformPoint(LocalPos); }
            set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? localRotationValue : parentRef.rotation * localRotationValue; }
            set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentRef == null ? localScaleValue : Vector3.Scale(parentRef.lossyScale, localScaleValue); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here, whereas
            // Unity throws a UnityException saying the transform child is out of bounds.
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentRef || p == this)
            {
                return;
            }
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot parent a transform under its own child.");
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObjectRef.IsLive;

            if (parentRef != null)
            {
                parentRef.children.Remove(this);
            }
            parentRef = p;
            if (p != null)
            {
                p.children.Add(this);
                if (p.gameObjectRef.isPrefab != gameObjectRef.isPrefab)
                {
                    Engine.SetPrefabFlag(this, p.gameObjectRef.isPrefab);
                }
            }

            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            hasChanged = true;
            if (wasActive != gameObjectRef.IsLive)
            {
                Engine.RefreshHierarchy(this);
            }
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentRef)
            {
                if (t == p)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetSiblingIndex(int index)
        {
            // A transform with no parent is left where it is in this stub, unlike Unity, which
            // moves a root object to the given place among the scene's root objects.
            if (parentRef == null)
            {
                return;
            }
            List<Transform> list = parentRef.children;
            list.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            if (index > list.Count)
            {
                index = list.Count;
            }
            list.Insert(index, this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            Translate(new Vector3(x, y, z), relativeTo);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = localRotationValue * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = localRotationValue * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = LocalPos + localRotationValue * Vector3.Scale(localScaleValue, p);
            return parentRef == null ? inParent : parentRef.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentRef == null ? p : parentRef.InverseTransformPoint(p);
            return InverseScale(Quaternion.Inverse(localRotationValue) * (inParent - LocalPos), localScaleValue);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            Vector3 inParent = localRotationValue * Vector3.Scale(localScaleValue, vector);
            return parentRef == null ? inParent : parentRef.TransformVector(inParent);
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            Vector3 inParent = parentRef == null ? vector : parentRef.InverseTransformVector(vector);
            return InverseScale(Quaternion.Inverse(localRotationValue) * inParent, localScaleValue);
        }

        static Vector3 InverseScale(Vector3 v, Vector3 s)
        {
            return new Vector3(Divide(v.x, s.x), Divide(v.y, s.y), Divide(v.z, s.z));
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }
}
