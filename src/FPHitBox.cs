/// <summary>
/// A box given as offsets from its owner's position. A disabled box touches nothing.
/// </summary>
public struct FPHitBox
{
    public float left;
    public float right;
    public float top;
    public float bottom;
    public bool enabled;
    public bool visible;
}
