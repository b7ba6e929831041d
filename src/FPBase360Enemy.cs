using UnityEngine;

/// <summary>
/// An enemy that moves along the ground and stands on the terrain under it.
/// </summary>
public class FPBase360Enemy : FPBaseEnemy
{
    public bool onGround;
    public float groundVel;

    /// <summary>
    /// Moves by groundVel and, where terrain lies under the position (within a step of 16, or the
    /// fall of this frame), stands it on top and sets onGround.
    /// </summary>
    public void Process360Movement()
    {
        position.x += groundVel * FPStage.deltaTime;
        onGround = false;
        float reach = Mathf.Max(16, -velocity.y * FPStage.deltaTime);
        foreach (FPHitBox terrain in FPCollision.TerrainBoxes())
        {
            if (position.x < terrain.left || position.x > terrain.right) continue;
            if (position.y <= terrain.top + 1 && position.y >= terrain.top - reach)
            {
                position.y = terrain.top;
                onGround = true;
            }
        }
    }
}
