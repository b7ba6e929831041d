using UnityEngine;

/// <summary>
/// A Macer's spiked ball: held (placed by the Macer) while it has a parent, else thrown like a shot
/// and exploding on its timer.
/// </summary>
public class MacerBall : ProjectileBasic
{
    public static new int classID;

    public FPHitBox hbBlock;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    new void Update()
    {
        if (parentObject == null)
            base.Update();
    }
}
