/*
 * Spark that moves in a straight line, points along its travel, and removes itself after duration
 * frame-time units.
 */
using UnityEngine;

public class Spark : FPBaseObject
{

    public static int classID;
    [Header("Spark Settings")]
    public float duration = 10;
    private float genericTimer;

    void Start() {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32); objectID = classID;
    }

    public override void ObjectCreated() {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        genericTimer = 0;
        // Velocity direction in degrees plus 45. For example, velocity (1, 1) gives 45 + 45 = 90.
        angle = ((Mathf.Atan2(velocity.y, velocity.x) * (180 / Mathf.PI)) + 45);
        // Reset to 10 on every creation, overriding any inspector value.
        duration = 10;
        scale.y = 1;
        scale.x = 1;
    }

    void Update() {

        angle = ((Mathf.Atan2(velocity.y, velocity.x) * (180 / Mathf.PI)) + 45);

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        genericTimer += FPStage.deltaTime;

        if (genericTimer >= duration)
        {
            FPStage.DestroyStageObject(this);
        }

    }

}
