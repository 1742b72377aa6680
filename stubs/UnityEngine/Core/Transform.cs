// Stand-in for UnityEngine.Transform and UnityEngine.Space (Unity engine).
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>The space a rotation or translation is given in.</summary>
    public enum Space
    {
        World = 0,
        Self = 1
    }

    /// <summary>Position, rotation and scale of a GameObject in its parent's space, and the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        /// <summary>Takes the local values of another transform (a copy, or a RectTransform replacing a Transform).</summary>
        internal virtual void CopyFrom(Transform other)
        {
            LocalPos = other.LocalPos;
            localRotationField = other.localRotationField;
            localScaleField = other.localScaleField;
        }

        /// <summary>The local position; a RectTransform derives it from its anchors and parent rect.</summary>
        internal virtual Vector3 LocalPos
        {
            get { return localPositionField; }
            set { localPositionField = value; }
        }

        public Vector3 localPosition
        {
            get { return LocalPos; }
            set { LocalPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationField; }
            set { localRotationField = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleField; }
            set { localScaleField = value; }
        }

        public Vector3 position
        {
            get { return parentField == null ? LocalPos : parentField.TransformPoint(LocalPos); }
            set { LocalPos = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // This is a component-wise product of the scales up the chain and ignores the
            // rotations between levels. Unity reads lossyScale from the world matrix, so its value
            // can differ when a child is rotated under a parent with non-uniform scale.
            get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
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

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(LocalPos, localRotationField, localScaleField);
                return parentField == null ? local : parentField.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = LocalPos + localRotationField * Vector3.Scale(localScaleField, position);
            return parentField == null ? p : parentField.TransformPoint(p);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parentField == null ? position : parentField.InverseTransformPoint(position);
            return Divide(Quaternion.Inverse(localRotationField) * (p - LocalPos), localScaleField);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 TransformDirection(float x, float y, float z)
        {
            return TransformDirection(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            Vector3 v = localRotationField * Vector3.Scale(localScaleField, vector);
            return parentField == null ? v : parentField.TransformVector(v);
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            Vector3 v = parentField == null ? vector : parentField.InverseTransformVector(vector);
            return Divide(Quaternion.Inverse(localRotationField) * v, localScaleField);
        }

        static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f)
                rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
                localRotationField = localRotationField * q;
            else
                rotation = q * rotation;
        }

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentField)
                return;
            for (Transform p = parent; p != null; p = p.parentField)
                if (p == this)
                {
                    Debug.LogError("Cannot make '" + name + "' a child of its own descendant.");
                    return;
                }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            int oldScene = root.gameObject.sceneHandle;
            if (parentField != null)
                parentField.children.Remove(this);
            parentField = parent;
            if (parent != null)
                parent.children.Add(this);
            else
                gameObject.sceneHandle = oldScene;
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                localScaleField = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            Engine.SyncTree(gameObject);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentField != null)
                    t = t.parentField;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            return parentField == null ? RootIndex() : parentField.children.IndexOf(this);
        }

        int RootIndex()
        {
            int i = 0;
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.transform == this)
                    return i;
                if (go.transform.parentField == null)
                    i++;
            }
            return 0;
        }

        public void SetSiblingIndex(int index)
        {
            // Unity also reorders a root object among its scene's root objects, but this stub
            // leaves root objects where they are.
            if (parentField == null)
                return;
            List<Transform> list = parentField.children;
            list.Remove(this);
            if (index < 0)
                index = 0;
            if (index > list.Count)
                index = list.Count;
            list.Insert(index, this);
        }

        /// <summary>A child by name, or by a path of names separated by '/' (inactive children included).</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.children)
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        /// <summary>Whether the transform's names, read upwards, end with the given path ("/a/b" from the root).</summary>
        internal static bool MatchesPath(Transform t, string path)
        {
            bool fromRoot = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i])
                    return false;
                t = t.parentField;
            }
            return !fromRoot || t == null;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }
}
