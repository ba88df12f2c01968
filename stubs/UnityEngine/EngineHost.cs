// Stand-in for the engine's host side (not an engine API): what the console player and the tests use to set up and run frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Destroys every object (no messages), forgets prefabs, scenes, pending loads, coroutines,
        // Invokes, time, input and the quit request, and reloads PlayerPrefs.
        public static void Reset()
        {
            Engine.Reset();
        }

        // The scene index is the registration order (0, 1, ...); build makes the scene's objects.
        public static void RegisterScene(string name, Action build)
        {
            Engine.s_sceneNames.Add(name);
            Engine.s_sceneBuilders.Add(build);
        }

        // A template root kept out of the scene, returned by Resources.Load(path) and named after the
        // path's last part. Objects parented under it are templates too; their scripts get no Awake.
        public static GameObject CreatePrefab(string path)
        {
            GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            go.m_templateRoot = true;
            Resources.s_registry[path] = go;
            return go;
        }

        // One frame: time, input, Start, Update, coroutines, Invokes, LateUpdate, OnGUI, destroys, scene load.
        public static void Frame()
        {
            Engine.Frame();
        }

        // Screen position (y from the bottom) and button state for the next frames.
        public static void SetMouse(Vector2 screenPos, bool buttonDown)
        {
            Input.s_hostMouse = screenPos;
            Input.s_hostButton = buttonDown;
        }

        // GetKeyDown in the next frame, GetKeyUp in the one after.
        public static void PressKey(KeyCode key)
        {
            Input.s_hostKeys.Add(key);
        }

        // GetButtonDown(name) in the next frame.
        public static void PressButton(string name)
        {
            Input.s_hostButtons.Add(name);
        }

        // OnApplicationFocus(focused) to the scripts of the active scene objects.
        public static void SetFocus(bool focused)
        {
            Engine.Focus(focused);
        }

        public static bool QuitRequested
        {
            get { return Engine.s_quitRequested; }
        }

        // Every scene object, active or not, in creation order (no prefab templates).
        public static IEnumerable<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.s_objects)
                if (go.InScene)
                    list.Add(go);
            return list;
        }
    }
}
