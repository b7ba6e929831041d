/// <summary>
/// Object classes, passed to the stage as a registration count.
/// </summary>
public enum CLASSES
{
    ENEMY
}
