using UnityEngine;

/// <summary>
/// Base of every stage object: its position and motion in stage units, with the transform following
/// the position after each frame.
/// </summary>
public class FPBaseObject : MonoBehaviour
{
    public Vector2 position;
    public Vector2 velocity;
    public Vector3 scale = new Vector3(1, 1, 1);
    public float angle;
    public int objectID;
    public FPActivationMode activationMode;
    public Vector2 activationRange;
    public FPDirection direction;
    public int faction;
    public bool useRotation;

    /// <summary>
    /// Takes the position from the transform; scripts set or read the transform before calling it.
    /// </summary>
    public void Start()
    {
        position = transform.position;
    }

    /// <summary>
    /// Called by the stage each time it hands this object out from CreateStageObject.
    /// </summary>
    public virtual void ObjectCreated()
    {
    }

    void LateUpdate()
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }
}
