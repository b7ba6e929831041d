using UnityEngine;

/// <summary>
/// A tree hung on a wire over a FallingLog; the log knocks it off when it falls.
/// </summary>
public class WireTree : MonoBehaviour
{
    /// <summary>Knocks the tree off its wire: it is gone from the stage.</summary>
    public void Action_KnockOff()
    {
        Destroy(gameObject);
    }
}
