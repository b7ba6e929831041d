/*
 * Splash effect that restarts its "Splash" animation on each creation and removes itself once
 * animationFinished is true, a flag nothing here sets.
 */
using UnityEngine;

public class Splash : FPBaseObject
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
        animator.Play("Splash", -1, 0);
    }

    void Update() {

        if (animationFinished)
        {
            FPStage.DestroyStageObject(this);
        }

    }
}
