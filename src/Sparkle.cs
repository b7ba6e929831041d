/*
 * Sparkle effect that restarts its "Sparkle" animation on each creation and destroys itself in
 * Update once sparkleFinished is true, a flag nothing here sets.
 */
using UnityEngine;

public class Sparkle : FPBaseObject
{

    public static int classID;
    [HideInInspector]
    public bool sparkleFinished;
    public Animator animator;
    public SpriteRenderer spriteRenderer;

    void Start() {
        animator = GetComponent<Animator>();
        sparkleFinished = false;
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
        objectID = classID;
        spriteRenderer = GetComponent<SpriteRenderer>();
    }
    public override void ObjectCreated()
    {
        sparkleFinished = false;
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        // A normalized time of 0 restarts the animation from its start every time ObjectCreated
        // runs.
        animator.Play("Sparkle", -1, 0);
    }

    void Update() {

        if(sparkleFinished)
        {
            FPStage.DestroyStageObject(this);
        }

    }
}
