using UnityEngine;

/// <summary>
/// Shadow left where a defeated enemy burst.
/// </summary>
public class Shade : FPEffect
{
    public static int classID;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
