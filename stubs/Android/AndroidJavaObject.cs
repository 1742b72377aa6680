// Stand-in for UnityEngine.AndroidJavaObject (Unity's Android bridge): there is no Java here, so
// each request is printed as "[android] ..." and answered with a default value; a request for an
// AndroidJavaObject gets a new stand-in object named after the request, so chained calls work.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// A Java object reached through the bridge.
    /// </summary>
    public class AndroidJavaObject
    {
        private readonly string name;

        /// <summary>
        /// Unity creates the Java object here and throws when the class cannot be found, but this
        /// stub accepts any class name.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            name = className;
            Console.WriteLine("[android] new " + className + "(" + Describe(args) + ")");
        }

        internal AndroidJavaObject(bool quiet, string name)
        {
            this.name = name;
        }

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("[android] " + name + "." + methodName + "(" + Describe(args) + ")");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(name + "." + methodName + "(" + Describe(args) + ")");
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Console.WriteLine("[android] " + name + "." + methodName + "(" + Describe(args) + ")");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(name + "." + methodName + "(" + Describe(args) + ")");
        }

        public T Get<T>(string fieldName)
        {
            return Answer<T>(name + "." + fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(name + "." + fieldName);
        }

        /// <summary>
        /// Unity runs the Java method or reads the Java field and converts the result it gets back,
        /// whereas this stub reaches no Java, so its answers carry no real values.
        /// </summary>
        private static T Answer<T>(string request)
        {
            Console.WriteLine("[android] " + request);
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(true, request);
            }
            return default(T);
        }

        private static string Describe(IList args)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; args != null && i < args.Count; ++i)
            {
                text.Append(i > 0 ? ", " : "").Append(DescribeOne(args[i]));
            }
            return text.ToString();
        }

        private static string DescribeOne(object arg)
        {
            if (arg == null)
            {
                return "null";
            }
            if (arg is string)
            {
                return "\"" + arg + "\"";
            }
            if (arg is bool)
            {
                return (bool)arg ? "true" : "false";
            }
            if (arg is AndroidJavaObject)
            {
                return ((AndroidJavaObject)arg).name;
            }
            if (arg is Array)
            {
                return "[" + Describe((Array)arg) + "]";
            }
            return Convert.ToString(arg, CultureInfo.InvariantCulture);
        }
    }
}
