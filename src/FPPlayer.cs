using UnityEngine;

/// <summary>
/// A player character as the stage objects see it. Its Update runs its state and takes the damage
/// that enemies add to healthDamage. Input, running and terrain physics are not part of this code:
/// scenes move the player by position, velocity, onGround and colliderGround, as input would, and
/// a null state is the player moving freely.
/// </summary>
public class FPPlayer : FPBaseObject
{
    public static int classID;

    public FPObjectState state;
    public FPCharacterID characterID;
    public bool hasSwitchedAnimators;
    public float health = 10;
    public int crystals;

    [Header("Hit Boxes")]
    public FPHitBox hbTouch = new FPHitBox { left = -10, right = 10, top = 24, bottom = -24, enabled = true };
    /// <summary>The attack: enemies touching it take attackPower, or freeze where attackFreezes.</summary>
    public FPHitBox hbAttack;
    public float attackPower = 1;
    public bool attackFreezes;

    [Header("Gimmicks")]
    public float barTimer;
    public bool hangingLeftEdge;
    public bool hangingRightEdge;
    public Vector2 gimmickOffset;
    public FPBaseObject targetGimmick;
    public bool mustRotate;
    public Vector2 currentPlatformVelocity;

    [Header("Movement")]
    public bool jumpAbilityFlag;
    public int boostCount;
    public float genericTimer;
    public bool onGround;
    public float groundVel;
    public Collider2D colliderGround;
    public Collider2D colliderWall;

    [Header("Damage")]
    public float invincibilityTime;
    public float healthDamage;
    public float hitStun;
    public float hurtKnockbackX;
    public float hurtKnockbackY = 4;
    public float screenShake;

    [Header("Bonus")]
    public int bonusTags;
    public float bonusBarTimer;
    public float energy = 100;
    public float energyRecoverRate = 1;

    Animator animator;
    AudioSource audioChannel;

    new void Start()
    {
        animator = GetComponent<Animator>();
        audioChannel = GetComponent<AudioSource>();
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    void Update()
    {
        if (invincibilityTime > 0) invincibilityTime -= FPStage.deltaTime;
        if (barTimer > 0) barTimer -= FPStage.deltaTime;
        if (bonusBarTimer > 0) bonusBarTimer -= FPStage.deltaTime;
        if (hitStun > 0) hitStun -= FPStage.deltaTime;

        if (healthDamage > 0)
            Action_Hurt();

        if (state != null)
            state();
    }

    /// <summary>
    /// Takes the damage given this frame: health down, knocked back by hurtKnockbackX/Y, and a
    /// while of invincibility; knocked out when health runs out.
    /// </summary>
    void Action_Hurt()
    {
        health -= healthDamage;
        healthDamage = 0;
        velocity = new Vector2(hurtKnockbackX, hurtKnockbackY);
        onGround = false;
        invincibilityTime = 60;
        genericTimer = 0;
        if (health > 0)
            state = State_Hurt;
        else
            state = State_KO;
    }

    /// <summary>Held still on its gimmick, at gimmickOffset from it.</summary>
    public void State_Hanging()
    {
        velocity = new Vector2(0, 0);
        if (targetGimmick != null)
            position = targetGimmick.position + gimmickOffset;
    }

    /// <summary>Flies back by the knockback for 30 frame units, then moves freely again.</summary>
    public void State_Hurt()
    {
        Action_Fly();
        genericTimer += FPStage.deltaTime;
        if (genericTimer >= 30)
            state = null;
    }

    public void State_KO()
    {
        Action_Fly();
    }

    void Action_Fly()
    {
        if (!onGround)
            velocity.y -= 0.375f * FPStage.deltaTime;
        position += velocity * FPStage.deltaTime;
    }

    public void SetPlayerAnimation(string animationName)
    {
        animator.Play(animationName);
    }

    public void SetPlayerAnimation(string animationName, float transitionTime, float normalizedTime)
    {
        animator.Play(animationName, -1, normalizedTime);
    }

    public void Action_StopSound()
    {
        audioChannel.Stop();
    }
}
