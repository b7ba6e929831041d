/// <summary>
/// Collider kinds an object type can register with.
/// </summary>
public class FPCollider
{
    public enum COL_TYPE
    {
        BOX,
        ENEMY
    }
}
