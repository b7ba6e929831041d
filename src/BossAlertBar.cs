using UnityEngine;

/// <summary>
/// Warning bar shown when a boss zone is entered.
/// </summary>
public class BossAlertBar : FPEffect
{
    public static int classID;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
