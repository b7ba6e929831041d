/// <summary>
/// Facing of a stage object. The values differ only in bit 0, so XOR with FACING_RIGHT flips it.
/// </summary>
public enum FPDirection
{
    FACING_LEFT = 0,
    FACING_RIGHT = 1
}
