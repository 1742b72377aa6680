// Stand-in for UnityEngine.GameObject (Unity engine).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>An object in a scene: a named, taggable holder of components with a transform.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformField;
        internal bool activeSelfField = true;
        internal int sceneHandle;
        internal readonly int creationOrder;
        string tagField = "Untagged";

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            creationOrder = Engine.RegisterGameObject(this);
            AttachTransform(new Transform());
            if (components != null)
                foreach (Type t in components)
                    AddComponent(t);
            Engine.NotifyCreated(this);
        }

        internal void AttachTransform(Transform t)
        {
            t.gameObjectField = this;
            t.messages = Messages.For(t.GetType());
            transformField = t;
            components.Insert(0, t);
        }

        public Transform transform { get { return transformField; } }

        /// <summary>
        /// Any int is kept as the layer. Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is taken as a tag, and CompareTag is plain string equality. Unity rejects and
        /// reports tags that are not defined in its tag manager.
        /// </summary>
        public string tag
        {
            get { return tagField; }
            set { tagField = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag)
        {
            return tagField == tag;
        }

        public Scene scene
        {
            get { return new Scene(transform.root.gameObject.sceneHandle); }
        }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField)
                    if (!t.gameObject.activeSelfField)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed)
                return;
            activeSelfField = value;
            Engine.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transformField is RectTransform))
                    ReplaceTransform(new RectTransform());
                return transformField;
            }
            // Only the first type of each RequireComponent is read and added. Unity also adds the
            // second and third types the attribute can name.
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type need = ((RequireComponent)a).m_Type0;
                if (GetComponent(need) == null)
                    AddComponent(need);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectField = this;
            components.Add(c);
            Engine.NotifyComponentAdded(c);
            return c;
        }

        void ReplaceTransform(Transform t)
        {
            Transform old = transformField;
            components.Remove(old);
            AttachTransform(t);
            if (old.parentField != null)
            {
                int i = old.parentField.children.IndexOf(old);
                old.parentField.children[i] = t;
            }
            t.parentField = old.parentField;
            foreach (Transform child in old.children)
            {
                child.parentField = t;
                t.children.Add(child);
            }
            old.children.Clear();
            t.CopyFrom(old);
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T && !c.destroyed)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list, false);
            T[] result = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
                result[i] = (T)(object)list[i];
            return result;
        }

        bool CollectInChildren(Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (includeInactive || activeInHierarchy)
            {
                foreach (Component c in components)
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                    {
                        list.Add(c);
                        if (firstOnly)
                            return true;
                    }
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.CollectInChildren(type, includeInactive, list, firstOnly) && firstOnly)
                    return true;
            return false;
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parentField)
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null)
                        return c;
                }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Send(this, methodName, value, options);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (name.IndexOf('/') < 0)
                {
                    if (go.name == name)
                        return go;
                }
                else if (Transform.MatchesPath(go.transform, name))
                    return go;
            }
            return null;
        }
    }
}
