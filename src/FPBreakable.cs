using UnityEngine;

/// <summary>
/// A breakable block with a solid box. Where scriptedBreakOnly is set, only scripts break it.
/// </summary>
public class FPBreakable : FPBaseObject
{
    public static int classID;

    public bool scriptedBreakOnly;
    public FPHitBox hbSolid;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    /// <summary>Breaks the block: it leaves play.</summary>
    public void Hit()
    {
        FPStage.DestroyStageObject(this);
    }
}
