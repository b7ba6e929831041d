using UnityEngine;

/// <summary>
/// A pincer ball that knocks over logs and sets off fall triggers it touches; hitStun is how long it
/// is stunned.
/// </summary>
public class ProtoPincerBall : FPBaseObject
{
    public static int classID;

    public FPHitBox hbTouch;
    public float hitStun;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
