/// <summary>
/// What a projectile leaves behind when it explodes.
/// </summary>
public enum FPExplodeType
{
    NONE,
    WHITEBURST
}
