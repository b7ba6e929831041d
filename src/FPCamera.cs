using UnityEngine;

/// <summary>
/// The stage camera: a 640 by 360 view around its target player, whose screen shake dies away here.
/// </summary>
public class FPCamera : MonoBehaviour
{
    public static FPCamera stageCamera;

    FPPlayer target;

    /// <summary>The player the view follows; when unset, the first player.</summary>
    public FPPlayer targetPlayer
    {
        get
        {
            if (target == null)
            {
                FPBaseObject player = null;
                if (FPStage.ForEach(FPPlayer.classID, ref player)) target = (FPPlayer)player;
            }
            return target;
        }
        set { target = value; }
    }

    public float left { get { return Centre().x - 320; } }
    public float right { get { return Centre().x + 320; } }
    public float top { get { return Centre().y + 180; } }
    public float bottom { get { return Centre().y - 180; } }

    Vector2 Centre()
    {
        FPPlayer player = targetPlayer;
        return player != null ? player.position : (Vector2)transform.position;
    }

    /// <summary>Whether the point is farther than margin outside the view.</summary>
    internal bool OffScreen(Vector2 point, float margin)
    {
        return point.x < left - margin || point.x > right + margin || point.y < bottom - margin || point.y > top + margin;
    }

    void Start()
    {
        stageCamera = this;
    }

    void LateUpdate()
    {
        FPPlayer player = targetPlayer;
        if (player != null)
            player.screenShake = Mathf.Max(player.screenShake - FPStage.deltaTime, 0);
    }
}
