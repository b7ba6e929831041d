using UnityEngine;

/// <summary>
/// A spawned effect: it moves, shows for duration frame units, then leaves play.
/// </summary>
public class FPEffect : FPBaseObject
{
    public float duration = 30;

    float timer;

    public override void ObjectCreated()
    {
        timer = 0;
    }

    protected void Update()
    {
        Move();
        timer += FPStage.deltaTime;
        if (timer >= duration)
            FPStage.DestroyStageObject(this);
    }

    protected virtual void Move()
    {
        position += velocity * FPStage.deltaTime;
    }
}
