using UnityEngine;

/// <summary>
/// A shard of glass or plant: debris of its own type.
/// </summary>
public class Glass : Debris
{
    public static new int classID;

    new void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
