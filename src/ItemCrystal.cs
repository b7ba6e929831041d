using UnityEngine;

/// <summary>
/// A crystal item. Released from a defeated enemy, it flies out by its velocity under gravity and
/// goes once it has fallen off screen.
/// </summary>
public class ItemCrystal : FPBaseObject
{
    public static int classID;

    public FPObjectState state;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    public override void ObjectCreated()
    {
        state = null;
    }

    void Update()
    {
        if (state != null)
            state();
    }

    public void State_Released()
    {
        velocity.y -= 0.2f * FPStage.deltaTime;
        position += velocity * FPStage.deltaTime;
        if (FPCamera.stageCamera.OffScreen(position, 64))
            FPStage.DestroyStageObject(this);
    }
}
