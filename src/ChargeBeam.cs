using UnityEngine;

/// <summary>
/// Beam fired by a Flamingo: a shot that flies in its direction.
/// </summary>
public class ChargeBeam : ProjectileBasic
{
    public static new int classID;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    new void Update()
    {
        velocity.x = direction == FPDirection.FACING_RIGHT ? 8 : -8;
        base.Update();
    }
}
