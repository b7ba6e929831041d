// Stand-in for the game engine's 2D colliders (not available here): shapes only, no physics.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size;
    }
}
