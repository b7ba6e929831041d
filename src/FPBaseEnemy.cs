using UnityEngine;

/// <summary>
/// Base of the enemies: their state, health and hit boxes, and DamageCheck, which reads the players'
/// attacks and runs the freeze timer.
/// </summary>
public class FPBaseEnemy : FPBaseObject
{
    public FPObjectState state;
    public float health = 1;
    public float invincibility;
    public FPHitBox hbWeakpoint;
    public FPHitBox hbBlock;

    [Header("Freezing")]
    public bool frozen;
    public float freezeTimer;
    public FPChildSprite iceBlock;
    public FPChildSprite iceBlockBack;

    public float deathSpinSpeed;
    public bool useScaling = true;

    FPObjectState stateBeforeFreeze;

    /// <summary>
    /// 1: a player's attack touched hbWeakpoint and took attackPower off health; 2: that left no
    /// health; 3: it touched only hbBlock; 4: a freezing attack, freezeTimer set; 0: nothing, also
    /// while invincibility is above 0. A frozen enemy thaws when freezeTimer runs out, back in the
    /// state it had.
    /// </summary>
    public int DamageCheck()
    {
        if (frozen)
        {
            freezeTimer -= FPStage.deltaTime;
            if (freezeTimer <= 0)
            {
                Action_BreakIce();
                state = stateBeforeFreeze;
                Animator animator = GetComponent<Animator>();
                if (animator != null) animator.speed = 1;
            }
        }

        if (invincibility > 0) return 0;

        FPBaseObject entity = null;
        while (FPStage.ForEach(FPPlayer.classID, ref entity))
        {
            FPPlayer player = (FPPlayer)entity;
            if (FPCollision.CheckOOBB(this, hbWeakpoint, entity, player.hbAttack))
            {
                if (player.attackFreezes && !frozen)
                {
                    freezeTimer = 120;
                    stateBeforeFreeze = state;
                    invincibility = 10;
                    return FPHitResult.FREEZE;
                }
                health -= player.attackPower;
                if (health > 0)
                {
                    invincibility = 10;
                    return FPHitResult.HIT_WEAK;
                }
                if (frozen) Action_BreakIce();
                return FPHitResult.KILL;
            }
            if (FPCollision.CheckOOBB(this, hbBlock, entity, player.hbAttack))
                return 3;
        }
        return 0;
    }

    void Action_BreakIce()
    {
        frozen = false;
        if (iceBlock != null) Destroy(iceBlock.gameObject);
        if (iceBlockBack != null) Destroy(iceBlockBack.gameObject);
    }
}
