using UnityEngine;

/// <summary>
/// Blast left by a burst; objects such as bells react to its touch box while it shows.
/// </summary>
public class Explosion : FPEffect
{
    public static int classID;

    public FPHitBox hbTouch = new FPHitBox { left = -32, right = 32, top = 32, bottom = -32, enabled = true };

    new void Start()
    {
        base.Start();
        // Shown for less than a bell's 20 units of guard, so one blast kicks it once.
        duration = 15;
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
