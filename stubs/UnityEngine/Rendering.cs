// Stand-in for the game engine's rendering (not available here): nothing is drawn; renderers keep
// what they are given.
namespace UnityEngine
{
    public class Material : Object
    {
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Sprite : Object
    {
        public Bounds bounds;
    }

    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        float startWidth, endWidth;

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    /// <summary>The engine's flags for objects kept out of saved scenes.</summary>
    public enum HideFlags
    {
        None = 0,
        DontSave = 52
    }

    /// <summary>Editor drawing: there is no screen, so nothing is done.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawCube(Vector3 center, Vector3 size) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
