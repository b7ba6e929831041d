/// <summary>
/// The playable characters; gimmicks shift their grab heights by character.
/// </summary>
public enum FPCharacterID
{
    LILAC,
    CAROL,
    MILLA
}
