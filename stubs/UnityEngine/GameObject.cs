// Stand-in for the engine's GameObject: a named, activable holder of components, placed by its Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_templateRoot;       // a prefab registered by the host: out of the scene
        internal bool m_dontDestroyOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.s_objects.Add(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        /// <summary>
        /// Internal here, whereas Unity exposes activeInHierarchy publicly; it is true only when
        /// this object and every ancestor are active.
        /// </summary>
        internal bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf)
                        return false;
                return true;
            }
        }

        // Not destroyed and not part of a prefab template.
        internal bool InScene
        {
            get { return !m_destroyed && !m_transform.root.m_gameObject.m_templateRoot; }
        }

        // Setting it activates or deactivates the object and, in the hierarchy, its children.
        public bool active
        {
            get { return activeInHierarchy; }
            set
            {
                if (m_activeSelf == value)
                    return;
                m_activeSelf = value;
                Engine.SyncHierarchy(m_transform);
            }
        }

        public void SetActiveRecursively(bool state)
        {
            SetActiveSelfRecursively(m_transform, state);
            Engine.SyncHierarchy(m_transform);
        }

        static void SetActiveSelfRecursively(Transform t, bool state)
        {
            t.m_gameObject.m_activeSelf = state;
            foreach (Transform child in t.m_children)
                SetActiveSelfRecursively(child, state);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in m_components)
            {
                T found = c as T;
                if (found != null)
                    return found;
            }
            return null;
        }

        // This object (always) and its children that are active below it, depth first.
        public T GetComponentInChildren<T>() where T : Component
        {
            // Unity returns a component on this object only when the object is active, while here
            // the root's components are always searched.
            List<T> found = new List<T>();
            Collect(m_transform, found, true, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            Collect(m_transform, found, true, false);
            return found.ToArray();
        }

        static bool Collect<T>(Transform t, List<T> found, bool isRoot, bool firstOnly) where T : Component
        {
            if (!isRoot && !t.m_gameObject.m_activeSelf)
                return false;
            foreach (Component c in t.m_gameObject.m_components)
            {
                T item = c as T;
                if (item != null)
                {
                    found.Add(item);
                    if (firstOnly)
                        return true;
                }
            }
            foreach (Transform child in t.m_children)
                if (Collect(child, found, false, firstOnly))
                    return true;
            return false;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        public void SendMessage(string methodName)
        {
            Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Engine.SendMessage(this, methodName, value, true, options);
        }

        // An active scene object by name; "a/b" names b, child of a (a leading '/' asks a root).
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in Engine.s_objects)
            {
                if (!go.InScene || !go.activeInHierarchy || go.name != path[path.Length - 1])
                    continue;
                Transform t = go.m_transform;
                int i = path.Length - 2;
                for (; i >= 0 && path[i].Length > 0; i--)
                {
                    t = t.m_parent;
                    if (t == null || t.m_gameObject.name != path[i])
                        break;
                }
                if (i < 0 || (i == 0 && path[0].Length == 0 && t.m_parent == null))
                    return go;
            }
            return null;
        }
    }
}
