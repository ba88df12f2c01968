// Stand-in for the engine's Collider: a type only, there is no physics here.
namespace UnityEngine
{
    public class Collider : Component
    {
    }
}
