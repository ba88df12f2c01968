// Stand-in for the engine's player loop (internal): the scene's objects, the scripts' life cycle, messages, frames, destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();          // live objects (prefab templates too), creation order
        internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>(); // live scripts, creation order
        internal static List<Object> s_destroyQueue = new List<Object>();
        static List<MonoBehaviour> s_pendingAwake = new List<MonoBehaviour>();
        static int s_deferDepth;        // > 0 while a scene is built or a hierarchy cloned: Awake waits
        static int s_created;           // scripts created so far
        static bool s_inFrame;

        internal static List<string> s_sceneNames = new List<string>();
        internal static List<Action> s_sceneBuilders = new List<Action>();
        internal static int s_pendingLoad = -1;
        internal static bool s_loading;
        internal static bool s_quitRequested;

        static Dictionary<Type, Dictionary<string, MethodInfo[]>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        static readonly object[] s_noArgs = new object[0];

        // ---------------------------------------------------------------- components and life cycle

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            MonoBehaviour script = c as MonoBehaviour;
            if (script != null)
                Sync(script);
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_gameObject = go;
            go.m_components.Add(c);
            MonoBehaviour script = c as MonoBehaviour;
            if (script != null)
            {
                s_behaviours.Add(script);
                s_created++;
            }
        }

        internal static void BeginDefer()
        {
            s_deferDepth++;
        }

        // The deferred scripts get Awake then OnEnable, one after the other, in creation order.
        internal static void EndDefer()
        {
            s_deferDepth--;
            if (s_deferDepth > 0)
                return;
            while (s_pendingAwake.Count > 0)
            {
                MonoBehaviour[] batch = s_pendingAwake.ToArray();
                s_pendingAwake.Clear();
                foreach (MonoBehaviour script in batch)
                    Sync(script);
            }
        }

        // Brings a script in line with its object's state: Awake once its object is active in the scene,
        // OnEnable / OnDisable when "enabled and active" changes; coroutines and Invokes end with the object.
        internal static void Sync(MonoBehaviour script)
        {
            if (script.m_destroyed)
                return;
            GameObject go = script.m_gameObject;
            bool live = go.InScene && go.activeInHierarchy;
            if (live && !script.m_awoken)
            {
                if (s_deferDepth > 0)
                {
                    if (!s_pendingAwake.Contains(script))
                        s_pendingAwake.Add(script);
                    return;
                }
                script.m_awoken = true;
                Call(script, "Awake");
                if (script.m_destroyed)
                    return;
                live = go.InScene && go.activeInHierarchy;
            }
            bool want = live && script.m_awoken && script.m_enabled;
            if (want && !script.m_enableSent)
            {
                script.m_enableSent = true;
                Call(script, "OnEnable");
            }
            else if (!want && script.m_enableSent)
            {
                script.m_enableSent = false;
                Call(script, "OnDisable");
            }
            if (!live)
                EngineScheduler.Kill(script);
        }

        // After an activation or a reparenting: every script of the hierarchy, parents first.
        internal static void SyncHierarchy(Transform t)
        {
            foreach (Component c in t.m_gameObject.m_components.ToArray())
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (script != null)
                    Sync(script);
            }
            foreach (Transform child in t.m_children.ToArray())
                SyncHierarchy(child);
        }

        // ---------------------------------------------------------------- messages

        // The methods of that name (any access) in the script's class and its bases, most derived first.
        internal static MethodInfo[] FindMethods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_methods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_methods[type] = byName;
            }
            MethodInfo[] found;
            if (!byName.TryGetValue(name, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                            list.Add(m);
                found = list.ToArray();
                byName[name] = found;
            }
            return found;
        }

        // The first method taking preferredArgs parameters, else the first taking the other count.
        static MethodInfo Pick(MethodInfo[] methods, int preferredArgs)
        {
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length == preferredArgs)
                    return m;
            return methods.Length > 0 ? methods[0] : null;
        }

        // Calls a message without argument; false when the script has no such method.
        internal static bool Call(MonoBehaviour script, string name)
        {
            MethodInfo m = Pick(FindMethods(script.GetType(), name), 0);
            if (m == null || m.GetParameters().Length != 0)
                return false;
            Invoke(script, m, s_noArgs);
            return true;
        }

        // A method returning IEnumerator is started as a coroutine; exceptions are logged, as the engine does.
        static void Invoke(MonoBehaviour script, MethodInfo m, object[] args)
        {
            try
            {
                IEnumerator routine = m.Invoke(script, args) as IEnumerator;
                if (routine != null)
                    script.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            string stack = e.StackTrace ?? "";
            string first = stack.Split('\n')[0].Trim();
            // Only the exception's type, its message and the first stack line are logged, where
            // the engine's console keeps the whole stack trace.
            Debug.LogError(e.GetType().Name + ": " + e.Message + (first.Length > 0 ? " " + first : ""));
        }

        // To every script of an active scene object (disabled ones too).
        internal static void SendMessage(GameObject go, string name, object value, bool withValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.InScene && go.activeInHierarchy)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour script = c as MonoBehaviour;
                    if (script == null || script.m_destroyed)
                        continue;
                    MethodInfo m = Pick(FindMethods(script.GetType(), name), withValue ? 1 : 0);
                    if (m == null)
                        continue;
                    received = true;
                    ParameterInfo[] ps = m.GetParameters();
                    object arg = value;
                    if (ps.Length == 1 && !withValue && ps[0].ParameterType.IsValueType)
                        arg = Activator.CreateInstance(ps[0].ParameterType);
                    Invoke(script, m, ps.Length == 0 ? s_noArgs : new object[] { arg });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---------------------------------------------------------------- destroy

        internal static void ProcessDestroys()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object[] batch = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in batch)
                    DestroyNow(o);
            }
        }

        // A GameObject goes with its children (OnDisable, then OnDestroy); a component goes alone.
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go.m_transform, tree);
                foreach (GameObject g in tree)
                    foreach (MonoBehaviour script in Scripts(g))
                        if (script.m_enableSent)
                        {
                            script.m_enableSent = false;
                            Call(script, "OnDisable");
                        }
                foreach (GameObject g in tree)
                    foreach (MonoBehaviour script in Scripts(g))
                        if (script.m_awoken)
                            Call(script, "OnDestroy");
                Transform t = go.m_transform;
                if (t.m_parent != null)
                    t.m_parent.m_children.Remove(t);
                t.m_parent = null;
                foreach (GameObject g in tree)
                {
                    g.m_destroyed = true;
                    foreach (Component c in g.m_components)
                        Forget(c);
                }
                s_objects.RemoveAll(g => g.m_destroyed);
            }
            else if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + component.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    return;
                }
                MonoBehaviour script = component as MonoBehaviour;
                if (script != null)
                {
                    if (script.m_enableSent)
                    {
                        script.m_enableSent = false;
                        Call(script, "OnDisable");
                    }
                    if (script.m_awoken)
                        Call(script, "OnDestroy");
                }
                component.m_gameObject.m_components.Remove(component);
                Forget(component);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            MonoBehaviour script = c as MonoBehaviour;
            if ((object)script != null)
            {
                EngineScheduler.Kill(script);
                s_behaviours.Remove(script);
            }
            c.m_destroyed = true;
        }

        static void CollectTree(Transform t, List<GameObject> tree)
        {
            tree.Add(t.m_gameObject);
            foreach (Transform child in t.m_children)
                CollectTree(child, tree);
        }

        static List<MonoBehaviour> Scripts(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in go.m_components)
                if (c is MonoBehaviour)
                    list.Add((MonoBehaviour)c);
            return list;
        }

        // ---------------------------------------------------------------- frames

        internal static void Frame()
        {
            s_inFrame = true;
            try
            {
                Time.s_frameCount++;
                Input.BeginFrame();

                // Start for the scripts enabled since the last frame (and those their Start makes)
                int created;
                do
                {
                    created = s_created;
                    foreach (MonoBehaviour script in s_behaviours.ToArray())
                        if (!script.m_destroyed && script.m_enableSent && !script.m_started)
                        {
                            script.m_started = true;
                            Call(script, "Start");
                        }
                }
                while (created != s_created);

                // No FixedUpdate pass or physics step runs in this frame, whereas the engine calls
                // FixedUpdate on its fixed time step.
                RunPass("Update");
                EngineScheduler.RunCoroutines();
                EngineScheduler.RunInvokes();
                RunPass("LateUpdate");
                // OnGUI gets a single Repaint event per frame here; the engine calls it at least
                // twice a frame, for Layout and for Repaint, and again for each input event.
                Event repaint = new Event();
                repaint.type = EventType.Repaint;
                Event.current = repaint;
                RunPass("OnGUI");

                ProcessDestroys();
                if (s_pendingLoad >= 0)
                    Load(s_pendingLoad);
            }
            finally
            {
                s_inFrame = false;
            }
        }

        static void RunPass(string message)
        {
            foreach (MonoBehaviour script in s_behaviours.ToArray())
                if (!script.m_destroyed && script.m_enableSent && script.m_started)
                    Call(script, message);
        }

        // ---------------------------------------------------------------- scenes and quit

        internal static void RequestLoad(int index)
        {
            if (s_inFrame || s_loading)
                s_pendingLoad = index;
            else
                Load(index);
        }

        // Everything but the DontDestroyOnLoad hierarchies goes, the builder makes the new scene, then Awake.
        static void Load(int index)
        {
            s_pendingLoad = -1;
            s_loading = true;
            try
            {
                foreach (GameObject go in s_objects.ToArray())
                    if (go.InScene && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad)
                        DestroyNow(go);
                ProcessDestroys();
                Application.s_loadedLevel = index;
                Application.s_loadedLevelName = s_sceneNames[index];
                Time.s_levelLoadTime = Time.Now;
                BeginDefer();
                try
                {
                    s_sceneBuilders[index]();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
                EndDefer();
                ProcessDestroys();
            }
            finally
            {
                s_loading = false;
            }
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour script in s_behaviours.ToArray())
                if (!script.m_destroyed && script.m_gameObject.InScene && script.m_gameObject.activeInHierarchy)
                    Call(script, "OnApplicationQuit");
            s_quitRequested = true;
        }

        internal static void Focus(bool focused)
        {
            foreach (MonoBehaviour script in s_behaviours.ToArray())
            {
                if (script.m_destroyed || !script.m_gameObject.InScene || !script.m_gameObject.activeInHierarchy)
                    continue;
                MethodInfo m = Pick(FindMethods(script.GetType(), "OnApplicationFocus"), 1);
                if (m != null && m.GetParameters().Length == 1)
                    Invoke(script, m, new object[] { focused });
            }
        }

        // Everything goes, without messages (for tests run one after the other).
        internal static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                    c.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_destroyQueue.Clear();
            s_pendingAwake.Clear();
            s_deferDepth = 0;
            s_inFrame = false;
            s_sceneNames.Clear();
            s_sceneBuilders.Clear();
            s_pendingLoad = -1;
            s_loading = false;
            s_quitRequested = false;
            EngineScheduler.Clear();
            Resources.s_registry.Clear();
            Time.s_frameCount = 0;
            Time.s_levelLoadTime = 0;
            Input.Reset();
            Application.s_loadedLevel = 0;
            Application.s_loadedLevelName = "";
            Application.s_targetFrameRate = -1;
            Event.current = null;
            PlayerPrefs.Reload();
        }
    }
}
