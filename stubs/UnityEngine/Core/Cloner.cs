// Stand-in for Unity's Instantiate (Unity engine): a serialization-style deep copy with references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Copies objects as Unity's Instantiate does: the GameObject tree, each component a new instance whose
    /// serialized fields (public or [SerializeField]; not [NonSerialized], static, const or readonly) are copied,
    /// [Serializable] values, arrays and List&lt;T&gt; deep-copied, references into the tree pointed at the copies.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> serializableCache = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, bool usePosRot, Vector3 pos, Quaternion rot)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component)
                srcGo = ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                Object copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Engine.BeginDefer();
            GameObject root;
            try
            {
                List<Component[]> pairs = new List<Component[]>();
                root = CopyTree(srcGo, null, map, pairs);
                foreach (Component[] pair in pairs)
                {
                    if (pair[0] is Transform)
                        ((Transform)pair[1]).CopyFrom((Transform)pair[0]);
                    else
                        CopyFields(pair[0], pair[1], map, 0);
                    if (pair[0] is Behaviour)
                        ((Behaviour)pair[1]).enabledField = ((Behaviour)pair[0]).enabledField;
                }
                root.name = srcGo.name + "(Clone)";
                Transform rt = root.transform;
                Transform src = srcGo.transform;
                if (parent != null)
                {
                    rt.SetParent(parent, false);
                    if (worldSpace && !usePosRot)
                    {
                        rt.position = src.position;
                        rt.rotation = src.rotation;
                    }
                }
                else if (!usePosRot && src.parentField != null)
                {
                    rt.position = src.position;
                    rt.rotation = src.rotation;
                }
                if (usePosRot)
                {
                    rt.position = pos;
                    rt.rotation = rot;
                }
            }
            finally
            {
                Engine.EndDefer();
            }
            object result;
            return map.TryGetValue(original, out result) ? (Object)result : root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component[]> pairs)
        {
            GameObject go = new GameObject(src.name);
            go.activeSelfField = src.activeSelfField;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c.destroyed)
                    continue;
                Component copy;
                if (c is Transform)
                    copy = go.AddComponent(c.GetType());
                else
                {
                    copy = (Component)NewInstance(c.GetType());
                    copy.gameObjectField = go;
                    go.components.Add(copy);
                    Engine.NotifyComponentAdded(copy);
                }
                map[c] = copy;
                pairs.Add(new Component[] { c, copy });
            }
            if (parent != null)
            {
                go.transform.parentField = parent;
                parent.children.Add(go.transform);
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static object NewInstance(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ValueType);
        }

        /// <summary>The serialized fields of a type and its bases (up to the engine's own base classes).</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (fieldCache.TryGetValue(type, out result))
                return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        list.Add(f);
            result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        static bool IsListType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Whether Unity would serialize a field of this type.</summary>
        static bool IsSerializable(Type t)
        {
            bool ok;
            if (serializableCache.TryGetValue(t, out ok))
                return ok;
            serializableCache[t] = false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                ok = true;
            else if (t.IsArray)
                ok = t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsListType(t.GetElementType()) && IsSerializable(t.GetElementType());
            else if (IsListType(t))
            {
                Type e = t.GetGenericArguments()[0];
                ok = !e.IsArray && !IsListType(e) && IsSerializable(e);
            }
            else if (t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
                ok = false;
            else
                ok = t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
            serializableCache[t] = ok;
            return ok;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null value stays null in this stub. Unity's serializer has no null for serialized
            // arrays, lists or custom classes, so Instantiate gives such a field a new empty
            // instance.
            if (value == null)
                return null;
            Type t = value.GetType();
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (t.IsPrimitive || t.IsEnum || value is string)
                return value;
            if (depth >= MaxDepth)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsListType(t))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t, list.Count);
                foreach (object item in list)
                    copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
                return value;
            // This builds the value's runtime type. Unity's serializer builds the field's declared
            // type instead, so data of a derived class is lost there.
            object result = t.IsValueType ? Activator.CreateInstance(t) : NewInstance(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}
