using UnityEngine;

/// <summary>
/// Leaf thrown out at floatingSpeed that slows, drifts down and goes after its duration.
/// </summary>
public class FallingLeaf : FPEffect
{
    public static int classID;

    public Sprite leafSprite;
    public Vector2 floatingSpeed;

    SpriteRenderer spriteRenderer;

    new void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    protected override void Move()
    {
        spriteRenderer.sprite = leafSprite;
        position += floatingSpeed * FPStage.deltaTime;
        // Air slows the throw, and the leaf sinks at no more than 1 a frame unit.
        floatingSpeed.x *= 0.95f;
        floatingSpeed.y = Mathf.Max(floatingSpeed.y - 0.1f * FPStage.deltaTime, -1f);
    }
}
