/*
 * Smoke effect that restarts its "SmokeBlast" animation at a random quarter turn on creation.
 * Update removes it once animationFinished is true, a flag nothing here sets.
 */
using UnityEngine;

public class SmokeBlast : FPBaseObject
{

    public static int classID;
    [HideInInspector]
    public bool animationFinished;

    private Animator animator;

    void Start() {
        animator = GetComponent<Animator>();
        animationFinished = false;
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32); objectID = classID;
    }
    public override void ObjectCreated()
    {
        animationFinished = false;
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        animator.Play("SmokeBlast", -1, 0);
        // The int overload of Random.Range gives 0, 1 or 2, so the angle is 0, 90 or 180.
        angle = Random.Range(0, 3) * 90;
    }

    void Update() {

        if (animationFinished)
        {
            FPStage.DestroyStageObject(this);
        }

    }
}
