using UnityEngine;

/// <summary>
/// Shared assets: materials ([0] normal, [1] flash) and the ice block prefabs ([0] front, [1] back)
/// that frozen enemies instantiate.
/// </summary>
public static class FPResources
{
    public static Material[] material = { Resources.Load<Material>("MatNormal"), Resources.Load<Material>("MatFlash") };
    public static FPChildSprite[] childSprite = { IceBlock("IceBlockFront"), IceBlock("IceBlockBack") };

    static FPChildSprite IceBlock(string name)
    {
        GameObject prefab = Resources.Load<GameObject>(name);
        prefab.AddComponent<SpriteRenderer>();
        return prefab.AddComponent<FPChildSprite>();
    }
}
