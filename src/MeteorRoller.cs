using UnityEngine;

/// <summary>
/// A rolling meteor; platforms carry it when colliderGround is theirs and it pushes no wall.
/// </summary>
public class MeteorRoller : FPBaseObject
{
    public static int classID;

    public Collider2D colliderGround;
    public Collider2D colliderWall;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
