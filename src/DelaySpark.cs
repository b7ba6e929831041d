using UnityEngine;

/// <summary>
/// Spark left by a DrakeCoccoon: a shot that waits where it is made until it explodes.
/// </summary>
public class DelaySpark : ProjectileBasic
{
    public static new int classID;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
