/// <summary>
/// Whether an object always runs or only within its activation range of the view.
/// </summary>
public enum FPActivationMode
{
    XY_RANGE,
    ALWAYS_ACTIVE
}
