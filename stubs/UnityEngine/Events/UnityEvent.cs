// Stand-in for UnityEngine.Events (Unity engine): UnityEvent, UnityEvent<T0> and UnityAction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A "serialized" listener: a method called by name on a target object, with a fixed
    /// argument kept by its kind (as the inspector stores it) or, for EventDefined, the event's own.</summary>
    [Serializable]
    public class PersistentCall
    {
        /// <summary>
        /// Unity's PersistentListenerMode also has Void, for a listener method with no arguments.
        /// This stub has no Void, so such a method is reached through EventDefined, when
        /// InvokePersistent falls back to zero arguments.
        /// </summary>
        public enum Mode { EventDefined, Object, Int, Float, String, Bool }

        public Object target;
        public string methodName;
        public Mode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal object Argument
        {
            get
            {
                switch (mode)
                {
                    case Mode.Object: return objectArgument;
                    case Mode.Int: return intArgument;
                    case Mode.Float: return floatArgument;
                    case Mode.String: return stringArgument;
                    case Mode.Bool: return boolArgument;
                    default: return null;
                }
            }
            set
            {
                mode = value == null ? Mode.EventDefined : value is Object ? Mode.Object : value is int ? Mode.Int
                    : value is float || value is double ? Mode.Float : value is bool ? Mode.Bool : Mode.String;
                objectArgument = value as Object;
                if (mode == Mode.Int) intArgument = (int)value;
                if (mode == Mode.Float) floatArgument = Convert.ToSingle(value);
                if (mode == Mode.Bool) boolArgument = (bool)value;
                if (mode == Mode.String) stringArgument = value.ToString();
            }
        }
    }

    /// <summary>Base of the events: persistent (copied with the object) and runtime listeners.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> runtimeCalls;

        /// <summary>Stand-in only: adds a serialized listener, as the inspector does. With a null
        /// argument a one-parameter method gets the event's own argument.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            if (m_PersistentCalls == null)
                m_PersistentCalls = new List<PersistentCall>();
            PersistentCall call = new PersistentCall { target = target, methodName = methodName };
            call.Argument = argument;
            m_PersistentCalls.Add(call);
        }

        protected void AddCall(Delegate call)
        {
            if (runtimeCalls == null)
                runtimeCalls = new List<Delegate>();
            runtimeCalls.Add(call);
        }

        /// <summary>Calls the persistent listeners and returns a copy of the runtime ones for the
        /// caller to invoke next (a copy, so listeners may change the list).</summary>
        protected Delegate[] InvokePersistent(object[] args)
        {
            if (m_PersistentCalls != null)
                foreach (PersistentCall call in m_PersistentCalls.ToArray())
                    InvokePersistent(call, args);
            return runtimeCalls == null ? new Delegate[0] : runtimeCalls.ToArray();
        }

        static void InvokePersistent(PersistentCall call, object[] args)
        {
            if (call.target == null || string.IsNullOrEmpty(call.methodName))
                return;
            object[] pass = call.mode != PersistentCall.Mode.EventDefined ? new object[] { call.Argument } : args;
            MethodInfo method = FindMethod(call.target.GetType(), call.methodName, pass);
            if (method == null && call.mode == PersistentCall.Mode.EventDefined && args.Length > 0)
            {
                pass = new object[0];
                method = FindMethod(call.target.GetType(), call.methodName, pass);
            }
            if (method == null)
            {
                Debug.LogError("UnityEvent: no method " + call.target.GetType().Name + "." + call.methodName + " for its arguments");
                return;
            }
            ParameterInfo[] ps = method.GetParameters();
            for (int i = 0; i < ps.Length; i++)
                if (pass[i] != null && !ps[i].ParameterType.IsInstanceOfType(pass[i]))
                    pass[i] = Convert.ChangeType(pass[i], ps[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
            try
            {
                method.Invoke(call.target, pass);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static MethodInfo FindMethod(Type type, string name, object[] args)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != args.Length)
                        continue;
                    bool fits = true;
                    for (int i = 0; i < ps.Length; i++)
                        if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]) && !(args[i] is IConvertible && ps[i].ParameterType.IsPrimitive))
                            fits = false;
                    if (fits)
                        return m;
                }
            }
            return null;
        }
    }

    /// <summary>A zero-argument event.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Unlike Unity's UnityEvent, this stub has no RemoveListener or RemoveAllListeners, so a
        /// listener added here stays for the event's whole life.
        /// </summary>
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in InvokePersistent(new object[0]))
                ((UnityAction)call)();
        }
    }

    /// <summary>A one-argument event.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in InvokePersistent(new object[] { arg0 }))
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
