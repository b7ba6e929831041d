/*
 * Burst effect that plays its animation once. Given a player parent, it stays pinned at a fixed
 * offset from that player, snapped to whole units and rotated by the player's creation-time angle
 * when rotation is used. Without a parent it stays where it was created, and it destroys itself
 * once animationFinished is set.
 */
using UnityEngine;

public class WhiteBurst : FPBaseObject {

    
    public static int classID;
    public float xOffset, yOffset, zOffset;
    [HideInInspector]
    public float relativeX;
    [HideInInspector]
    public bool animationFinished;
    [HideInInspector]
    public FPPlayer parentObject;
    [HideInInspector]
    private Vector3 origin;
    [HideInInspector]
    private float originAngle;
    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
        animationFinished = false;
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64); objectID = classID;
    }
    public override void ObjectCreated()
    {
        animationFinished = false;
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        animator.Play("WhiteBurst", -1, 0);
        transform.rotation = Quaternion.Euler(0, 0, Mathf.RoundToInt(Random.Range(0f, 40f)) * 90);
        origin = position;
        scale = new Vector3(1, 1, 1);
        if(parentObject != null)
        {
            originAngle = parentObject.angle;
        }
    }

    void setPos()
    {
        Vector3 temp;

        // This branch is taken only while the parent's current angle is nonzero, but the rotation
        // applied is originAngle from creation. For example, 180 degrees turns an offset of (4, 2)
        // into (-4, -2).
        if (parentObject.useRotation && parentObject.angle != 0)
        {
            Quaternion rotation = Quaternion.Euler(0, 0, originAngle);
            Vector3 rotatedOffset = rotation * new Vector3(xOffset, yOffset);
            temp.x = Mathf.Floor(origin.x + rotatedOffset.x);
            temp.y = Mathf.Floor(origin.y + rotatedOffset.y);
        }
        else
        {
            temp.x = Mathf.Floor(origin.x + xOffset);
            temp.y = Mathf.Floor(origin.y + yOffset);
        }

        // Depth is the creation-time z plus zOffset, unaffected by the parent's z.
        temp.z = origin.z + zOffset;

        position = temp;
    }

    void Update()
    {
        
        if (parentObject != null)
        {
            origin = new Vector3(parentObject.position.x, parentObject.position.y, origin.z);
            setPos();
        }

        if (animationFinished)
        {
            FPStage.DestroyStageObject(this);
        }

    }
}
