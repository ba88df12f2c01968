// Stand-in for the engine's Instantiate (internal): clones a whole hierarchy the way the engine's serializer copies it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class EngineClone
    {
        internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null)
                throw new ArgumentException("The thing you want to instantiate is null.");
            Component component = original as Component;
            GameObject source = component != null ? component.m_gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            // clones, then their serialized fields, then Awake / OnEnable for the whole hierarchy
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            GameObject clone;
            Engine.BeginDefer();
            try
            {
                clone = CloneTree(source.m_transform, null, map, sources);
                Transform t = clone.m_transform;
                t.m_localPosition = placed ? position : source.m_transform.position;
                t.m_localRotation = placed ? rotation : source.m_transform.rotation;
                clone.name = source.name + "(Clone)";
                foreach (Component c in sources)
                    CopyFields(c, map[c], typeof(Component), map, 0);
                foreach (Component c in sources)
                    if (map[c] is MonoBehaviour)
                        Engine.Sync((MonoBehaviour)map[c]);
            }
            finally
            {
                Engine.EndDefer();
            }
            return component != null ? map[component] : clone;
        }

        // New objects and fresh components (field initialisers run); the pose is the local one.
        static GameObject CloneTree(Transform source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(source.m_gameObject.name);
            go.m_activeSelf = source.m_gameObject.m_activeSelf;
            Transform t = go.m_transform;
            map[source.m_gameObject] = go;
            map[source] = t;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            t.m_localPosition = source.m_localPosition;
            t.m_localRotation = source.m_localRotation;
            t.m_localScale = source.m_localScale;
            foreach (Component c in source.m_gameObject.m_components)
            {
                if (c is Transform)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Engine.Attach(go, copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in source.m_children)
                CloneTree(child, t, map, sources);
            return go;
        }

        // The serialized fields: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.
        static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != stop; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType))
                        continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                        continue;
                    f.SetValue(to, Copy(f.GetValue(from), map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            // Every value type counts here, whereas Unity serializes a custom struct only when it
            // is [Serializable], so a plain struct field is copied here but keeps its initial
            // value in Unity.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // Arrays of arrays (and lists of lists, via the branch below) pass this check here,
            // whereas Unity's serializer skips such nested collections.
            if (t.IsArray)
                return Serializable(t.GetElementType());
            if (t.IsGenericType)
                return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        // References into the cloned hierarchy go to the clones; arrays, lists and [Serializable] values are copied.
        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null [Serializable] class value stays null here, whereas Unity's serializer gives
            // such a field a new instance.
            if (value == null)
                return null;
            Object obj = value as Object;
            if ((object)obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string)
                return value;
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                    copy.SetValue(Copy(source.GetValue(i), map, depth), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(Copy(item, map, depth));
                return copy;
            }
            if (depth >= 7)     // the engine's serializer stops nesting there
                return null;
            object result = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, result, null, map, depth + 1);
            return result;
        }
    }
}
