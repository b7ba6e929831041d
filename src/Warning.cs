using UnityEngine;

/// <summary>
/// Warning box of warningBoxSize, marked on the chosen sides, that follows its parent (at
/// parentOffset, where snapToParent is set) for its duration.
/// </summary>
public class Warning : FPEffect
{
    public static int classID;

    public FPBaseObject parentObject;
    public Vector2 warningBoxSize;
    public Vector2 parentOffset;
    public bool top;
    public bool left;
    public bool right;
    public bool bottom;
    public bool snapToParent;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    protected override void Move()
    {
        if (snapToParent && parentObject != null)
            position = parentObject.position + parentOffset;
    }
}
