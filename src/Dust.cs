using UnityEngine;

/// <summary>
/// Dust puff that sits at its offsets from a parent, or drifts by its velocity when it has none.
/// </summary>
public class Dust : FPEffect
{
    public static int classID;

    public FPBaseObject parentObject;
    public float xOffset;
    public float yOffset;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    protected override void Move()
    {
        if (parentObject != null)
            position = new Vector2(parentObject.position.x + xOffset, parentObject.position.y + yOffset);
        else
            base.Move();
    }
}
