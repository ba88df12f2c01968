// Stand-in for the engine's Resources: the prefabs the host registered under a path.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Resources
    {
        internal static Dictionary<string, Object> s_registry = new Dictionary<string, Object>();

        // The prefab template (out of the scene) of that path, or null.
        public static Object Load(string path)
        {
            Object found;
            if (s_registry.TryGetValue(path, out found) && found)
                return found;
            return null;
        }
    }
}
