using UnityEngine;

/// <summary>
/// A petal item, released like a crystal.
/// </summary>
public class ItemPetal : ItemCrystal
{
    public static new int classID;

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
}
