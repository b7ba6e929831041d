/*
 * Small splash that either drifts freely or rides along with a parent object. With a parent,
 * velocity moves the offset rather than the position. setPos then rebuilds the position each frame
 * from the parent's x and y plus that offset, rotated by the parent's angle at creation. It is
 * destroyed once animationFinished is set.
 */
using UnityEngine;

public class TinySplash : FPBaseObject
{
	
	public static int classID;
    public float xOffset, yOffset, zOffset;
    [HideInInspector]
    public float relativeX;
    [HideInInspector]
    public bool animationFinished;
    [HideInInspector]
    public FPBaseObject parentObject;
    [HideInInspector]
    private Vector3 origin;
    [HideInInspector]
    private float originAngle;
	private Animator animator;
	
	void Start() {
		animator = GetComponent<Animator>();
		animationFinished = false;
        base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 128);
		objectID = classID;
	}
	public override void ObjectCreated()
    {
        animationFinished = false;
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        animator.Play("TinySplash", -1, 0);
        transform.rotation = Quaternion.Euler(0, 0, Mathf.RoundToInt(Random.Range(0f, 40f)) * 90);
        // The z value captured here stays fixed; Update replaces only x and y with the parent's.
        origin = position;
        if(parentObject != null)
        {
            originAngle = parentObject.angle;
        }
    }

    void setPos()
    {
        Vector3 temp;

        // originAngle is the angle captured at creation, not the current one. For example, 90
        // degrees turns an offset of (8, 0) into (0, 8). Floor then snaps the result to whole
        // units.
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

        temp.z = origin.z + zOffset;

        position = temp;
    }

    void Update() {

        if (parentObject != null)
        {
            xOffset += velocity.x * FPStage.deltaTime;
            yOffset += velocity.y * FPStage.deltaTime;
            origin = new Vector3(parentObject.position.x, parentObject.position.y, origin.z);
            setPos();
        }
        else
        {
            position.x += velocity.x * FPStage.deltaTime;
            position.y += velocity.y * FPStage.deltaTime;
        }

        if (animationFinished)
        {
            FPStage.DestroyStageObject(this);
        }

    }
}
