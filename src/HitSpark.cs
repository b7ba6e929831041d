using UnityEngine;

/// <summary>
/// Spark shown where an attack lands on a player.
/// </summary>
public class HitSpark : FPEffect
{
    public static int classID;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
