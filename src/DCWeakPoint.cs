using UnityEngine;

/// <summary>
/// A weak point holding up a DrakeCoccoon: while it stands it keeps the boss's releaseTimer at 0.
/// Action_Fall drops it; it goes once it has fallen off screen.
/// </summary>
public class DCWeakPoint : FPBaseObject
{
    public static int classID;

    public DrakeCoccoon parentObject;

    bool falling;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    void Update()
    {
        if (!falling)
        {
            if (parentObject != null)
                parentObject.releaseTimer = 0;
            return;
        }
        velocity.y -= 0.3f * FPStage.deltaTime;
        position += velocity * FPStage.deltaTime;
        if (FPCamera.stageCamera.OffScreen(position, 64))
            FPStage.DestroyStageObject(this);
    }

    public void Action_Fall()
    {
        falling = true;
    }
}
