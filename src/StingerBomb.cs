using UnityEngine;

/// <summary>
/// Bomb dropped by a Cocoon: a shot.
/// </summary>
public class StingerBomb : ProjectileBasic
{
    public static new int classID;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
