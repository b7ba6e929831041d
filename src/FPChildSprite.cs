using UnityEngine;

/// <summary>
/// A sprite that belongs to a stage object. With a parent it sits at the parent's position plus its
/// offsets; detached it flies by its velocity under gravity and goes once off screen; with no parent
/// and not detached it stays where it is.
/// </summary>
public class FPChildSprite : MonoBehaviour
{
    public FPBaseObject parentObject;
    public float xOffset;
    public float yOffset;
    public float zOffset;
    public float angle;
    public Vector2 velocity;
    public bool detachFromParent;
    public SpriteRenderer childSprite;

    void Start()
    {
        if (childSprite == null)
            childSprite = GetComponent<SpriteRenderer>();
    }

    void LateUpdate()
    {
        if (parentObject != null)
        {
            transform.position = new Vector3(parentObject.position.x + xOffset, parentObject.position.y + yOffset, parentObject.transform.position.z + zOffset);
        }
        else if (detachFromParent)
        {
            velocity.y -= 0.3f * FPStage.deltaTime;
            transform.position = new Vector3(transform.position.x + velocity.x * FPStage.deltaTime, transform.position.y + velocity.y * FPStage.deltaTime, transform.position.z);
            if (FPCamera.stageCamera.OffScreen(transform.position, 64))
                Destroy(gameObject);
        }
    }
}
