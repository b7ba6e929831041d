using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Overlap tests between hit boxes, and against the terrain: every enabled BoxCollider2D whose
/// GameObject's tag starts with "Terrain". Boxes are not mirrored by direction.
/// </summary>
public class FPCollision
{
    /// <summary>Axis-aligned overlap of the two boxes at their owners' positions.</summary>
    public static bool CheckAABB(FPBaseObject a, FPHitBox boxA, FPBaseObject b, FPHitBox boxB)
    {
        if (!boxA.enabled || !boxB.enabled) return false;
        return a.position.x + boxA.left < b.position.x + boxB.right && b.position.x + boxB.left < a.position.x + boxA.right
            && a.position.y + boxA.bottom < b.position.y + boxB.top && b.position.y + boxB.bottom < a.position.y + boxA.top;
    }

    /// <summary>Overlap of the two boxes, each turned by its owner's angle about its owner's position.</summary>
    public static bool CheckOOBB(FPBaseObject a, FPHitBox boxA, FPBaseObject b, FPHitBox boxB)
    {
        if (!boxA.enabled || !boxB.enabled) return false;
        return Overlap(Corners(a.position, boxA, a.angle), Corners(b.position, boxB, b.angle));
    }

    /// <summary>Whether any terrain box lies within radius of the object's position.</summary>
    public static bool CheckTerrainCircle(FPBaseObject obj, float radius)
    {
        foreach (FPHitBox terrain in TerrainBoxes())
        {
            float dx = obj.position.x - Mathf.Max(terrain.left, Mathf.Min(obj.position.x, terrain.right));
            float dy = obj.position.y - Mathf.Max(terrain.bottom, Mathf.Min(obj.position.y, terrain.top));
            if (dx * dx + dy * dy <= radius * radius) return true;
        }
        return false;
    }

    /// <summary>Whether the object's box, turned by its angle, overlaps any terrain box.</summary>
    public static bool CheckTerrainOOBB(FPBaseObject obj, FPHitBox box)
    {
        if (!box.enabled) return false;
        Vector2[] corners = Corners(obj.position, box, obj.angle);
        foreach (FPHitBox terrain in TerrainBoxes())
        {
            if (Overlap(corners, Corners(new Vector2(0, 0), terrain, 0))) return true;
        }
        return false;
    }

    /// <summary>The terrain boxes in stage coordinates.</summary>
    internal static List<FPHitBox> TerrainBoxes()
    {
        List<FPHitBox> boxes = new List<FPHitBox>();
        foreach (BoxCollider2D collider in Object.FindObjectsOfType<BoxCollider2D>())
        {
            if (!collider.enabled || !collider.tag.StartsWith("Terrain")) continue;
            float x = collider.transform.position.x + collider.offset.x;
            float y = collider.transform.position.y + collider.offset.y;
            boxes.Add(new FPHitBox { left = x - collider.size.x / 2, right = x + collider.size.x / 2, bottom = y - collider.size.y / 2, top = y + collider.size.y / 2, enabled = true });
        }
        return boxes;
    }

    static Vector2[] Corners(Vector2 origin, FPHitBox box, float angle)
    {
        float cos = Mathf.Cos(angle * Mathf.Deg2Rad), sin = Mathf.Sin(angle * Mathf.Deg2Rad);
        Vector2[] corners = { new Vector2(box.left, box.bottom), new Vector2(box.right, box.bottom), new Vector2(box.right, box.top), new Vector2(box.left, box.top) };
        for (int i = 0; i < 4; i++)
            corners[i] = new Vector2(origin.x + corners[i].x * cos - corners[i].y * sin, origin.y + corners[i].x * sin + corners[i].y * cos);
        return corners;
    }

    /// <summary>Separating-axis test of two rectangles given by their corners in order.</summary>
    static bool Overlap(Vector2[] a, Vector2[] b)
    {
        Vector2[] axes = { a[1] - a[0], a[3] - a[0], b[1] - b[0], b[3] - b[0] };
        foreach (Vector2 axis in axes)
        {
            float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
            foreach (Vector2 p in a)
            {
                float d = p.x * axis.x + p.y * axis.y;
                minA = Mathf.Min(minA, d);
                maxA = Mathf.Max(maxA, d);
            }
            foreach (Vector2 p in b)
            {
                float d = p.x * axis.x + p.y * axis.y;
                minB = Mathf.Min(minB, d);
                maxB = Mathf.Max(maxB, d);
            }
            if (maxA <= minB || maxB <= minA) return false;
        }
        return true;
    }
}
