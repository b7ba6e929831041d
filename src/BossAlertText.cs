using UnityEngine;

/// <summary>
/// Warning text shown when a boss zone is entered.
/// </summary>
public class BossAlertText : FPEffect
{
    public static int classID;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
