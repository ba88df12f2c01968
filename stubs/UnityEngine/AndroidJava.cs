// Stand-in for the engine's Java bridge (AndroidJavaObject/Class, AndroidJNI): no JVM, calls go to registered .NET stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    // Base class of a stand-in for one Java class. An instance made by New may be any .NET object:
    // a JavaStandIn (its Call gets the instance calls), an array, a list, a string, a number...
    public class JavaStandIn
    {
        public virtual object CallStatic(string method, object[] args) { return null; }
        public virtual object GetStatic(string field) { return null; }
        public virtual object New(object[] args) { return null; }
        public virtual object Call(string method, object[] args) { return null; }
    }

    // The host's table of Java class stand-ins, by full Java class name.
    public static class AndroidJavaBridge
    {
        static Dictionary<string, JavaStandIn> s_classes = new Dictionary<string, JavaStandIn>();
        static Dictionary<object, IntPtr> s_handles = new Dictionary<object, IntPtr>(ReferenceEqualityComparer.Instance);

        public static void Register(string className, JavaStandIn standIn)
        {
            lock (s_classes)
                s_classes[className] = standIn;
        }

        public static void Clear()
        {
            lock (s_classes)
                s_classes.Clear();
        }

        internal static JavaStandIn Find(string className)
        {
            JavaStandIn standIn;
            lock (s_classes)
                s_classes.TryGetValue(className, out standIn);
            return standIn;
        }

        // A raw handle stays valid for the rest of the run, as a global reference would.
        internal static IntPtr Handle(object target)
        {
            if (target == null)
                return IntPtr.Zero;
            lock (s_handles)
            {
                IntPtr handle;
                if (!s_handles.TryGetValue(target, out handle))
                {
                    handle = GCHandle.ToIntPtr(GCHandle.Alloc(target));
                    s_handles[target] = handle;
                }
                return handle;
            }
        }

        internal static object Target(IntPtr handle)
        {
            return handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target;
        }
    }

    public class AndroidJavaObject
    {
        internal string m_className;
        internal object m_target;  // the .NET object standing for the Java instance (null: none)

        internal AndroidJavaObject()
        {
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
            JavaStandIn standIn = AndroidJavaBridge.Find(className);
            // An unregistered class name leaves the object with no target, so its calls give null
            // or default; the engine instead throws an AndroidJavaException when the Java class
            // can't be found.
            if (standIn != null)
                m_target = standIn.New(Unwrap(args));
        }

        internal static object[] Unwrap(object[] args)
        {
            object[] result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                AndroidJavaObject o = args[i] as AndroidJavaObject;
                result[i] = o != null ? o.m_target : args[i];
            }
            return result;
        }

        static R Convert<R>(object value)
        {
            if (typeof(R) == typeof(AndroidJavaObject))
            {
                if (value == null)
                    return default(R);
                AndroidJavaObject wrapper = new AndroidJavaObject();
                wrapper.m_target = value;
                wrapper.m_className = value.GetType().FullName;
                return (R)(object)wrapper;
            }
            if (value == null)
                return default(R);
            if (value is R)
                return (R)value;
            return (R)System.Convert.ChangeType(value, typeof(R));
        }

        object Invoke(string methodName, object[] args)
        {
            JavaStandIn standIn = m_target as JavaStandIn;
            if (standIn != null)
                return standIn.Call(methodName, Unwrap(args));
            IList list = m_target as IList;
            if (list != null && methodName == "get")
                return list[System.Convert.ToInt32(args[0])];
            return null;
        }

        object InvokeStatic(string methodName, object[] args)
        {
            JavaStandIn standIn = AndroidJavaBridge.Find(m_className);
            return standIn != null ? standIn.CallStatic(methodName, Unwrap(args)) : null;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public R Call<R>(string methodName, params object[] args)
        {
            return Convert<R>(Invoke(methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            InvokeStatic(methodName, args);
        }

        public R CallStatic<R>(string methodName, params object[] args)
        {
            return Convert<R>(InvokeStatic(methodName, args));
        }

        public R GetStatic<R>(string fieldName)
        {
            JavaStandIn standIn = AndroidJavaBridge.Find(m_className);
            return Convert<R>(standIn != null ? standIn.GetStatic(fieldName) : null);
        }

        public IntPtr GetRawObject()
        {
            return AndroidJavaBridge.Handle(m_target);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            m_className = className;
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static int GetArrayLength(IntPtr array)
        {
            Array a = (Array)AndroidJavaBridge.Target(array);
            return a != null ? a.Length : 0;
        }

        public static int GetIntArrayElement(IntPtr array, int index)
        {
            return System.Convert.ToInt32(((Array)AndroidJavaBridge.Target(array)).GetValue(index));
        }

        public static IntPtr GetObjectArrayElement(IntPtr array, int index)
        {
            return AndroidJavaBridge.Handle(((Array)AndroidJavaBridge.Target(array)).GetValue(index));
        }

        public static string GetStringUTFChars(IntPtr str)
        {
            return (string)AndroidJavaBridge.Target(str);
        }
    }
}
