/// <summary>
/// Results of FPBaseEnemy.DamageCheck. 3 (blocked by hbBlock) is used as a plain number.
/// </summary>
public class FPHitResult
{
    public const int HIT_WEAK = 1;
    public const int KILL = 2;
    public const int FREEZE = 4;
}
