// Stand-in for Unity's script message dispatch (Unity engine): finds and calls messages by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// <summary>Finds engine messages on component types by reflection, as Unity does, and calls them.</summary>
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The messages one component type receives (null where it has none).</summary>
        internal sealed class TypeMessages
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnDestroy;
            public MethodInfo OnApplicationPause, OnApplicationFocus, OnApplicationQuit;
            public bool Ticks;
        }

        static readonly Dictionary<Type, TypeMessages> typeCache = new Dictionary<Type, TypeMessages>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> nameCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
                || t == typeof(Object) || t == typeof(object);
        }

        /// <summary>The methods of that name on the most derived type that declares any.</summary>
        internal static MethodInfo[] FindAll(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!nameCache.TryGetValue(type, out byName))
                nameCache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found))
                return found;
            found = new MethodInfo[0];
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                List<MethodInfo> list = new List<MethodInfo>();
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name && !m.IsGenericMethodDefinition)
                        list.Add(m);
                if (list.Count > 0)
                {
                    found = list.ToArray();
                    break;
                }
            }
            byName[name] = found;
            return found;
        }

        static MethodInfo FindWithParams(Type type, string name, int paramCount)
        {
            foreach (MethodInfo m in FindAll(type, name))
                if (m.GetParameters().Length == paramCount)
                    return m;
            return null;
        }

        internal static TypeMessages For(Type type)
        {
            TypeMessages tm;
            if (typeCache.TryGetValue(type, out tm))
                return tm;
            tm = new TypeMessages();
            tm.Awake = FindWithParams(type, "Awake", 0);
            tm.OnEnable = FindWithParams(type, "OnEnable", 0);
            tm.OnDisable = FindWithParams(type, "OnDisable", 0);
            tm.Start = FindWithParams(type, "Start", 0);
            tm.Update = FindWithParams(type, "Update", 0);
            tm.LateUpdate = FindWithParams(type, "LateUpdate", 0);
            tm.OnDestroy = FindWithParams(type, "OnDestroy", 0);
            tm.OnApplicationPause = FindWithParams(type, "OnApplicationPause", 1);
            tm.OnApplicationFocus = FindWithParams(type, "OnApplicationFocus", 1);
            tm.OnApplicationQuit = FindWithParams(type, "OnApplicationQuit", 0);
            tm.Ticks = tm.Start != null || tm.Update != null || tm.LateUpdate != null;
            typeCache[type] = tm;
            return tm;
        }

        /// <summary>Calls a message; a thrown exception is printed and swallowed. Returns what the method returned.</summary>
        internal static object Invoke(Component target, MethodInfo method, object[] args)
        {
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
            return null;
        }

        /// <summary>Calls the named method on one component with no argument or with value.</summary>
        internal static object Call(Component target, string methodName, object value, bool logMissing)
        {
            MethodInfo m;
            object[] args;
            if (!Pick(target.GetType(), methodName, value, out m, out args))
            {
                if (logMissing)
                    Debug.LogError("Method " + methodName + " not found on " + target.GetType().Name);
                return null;
            }
            return Invoke(target, m, args);
        }

        static bool Pick(Type type, string methodName, object value, out MethodInfo method, out object[] args)
        {
            method = null;
            args = null;
            foreach (MethodInfo m in FindAll(type, methodName))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (method == null)
                    {
                        method = m;
                        args = new object[0];
                    }
                }
                else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    method = m;
                    args = new object[] { value };
                    return true;
                }
            }
            return method != null;
        }

        internal static void Send(GameObject go, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour))
                    continue;
                MethodInfo m;
                object[] args;
                if (Pick(c.GetType(), methodName, value, out m, out args))
                {
                    received = true;
                    Invoke(c, m, args);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
