/*
 * Runs a stationary enemy that swings a spiked ball on a chain and throws it on a repeating cycle
 * driven by shootTimer. Each frame, Update calls whichever state delegate is active:
 * State_Default, State_Frozen or State_Death. The swing and throw positions are taken from the
 * animator's normalized time, so animation playback and the timer must advance together.
 * InteractWithObjects switches states on damage results. Every state ends with ShaderUpdate, which
 * swaps materials to make the enemy flash. On death the chain is released and the held ball is
 * launched as a free projectile before debris spawns.
 */
using UnityEngine;

public class Macer : FPBaseEnemy
{
    /// <summary>
    /// Shared by every instance and overwritten by each Start with the id returned from
    /// FPStage.RegisterObjectType.
    /// </summary>
    public static int classID;

    [HeaderAttribute("Macer Settings")]
    public FPChildSprite[] chainSprites;
    public MacerBall spikeballSprite;
    [HeaderAttribute("Sfx Settings")]
    public AudioClip sfxShoot;
    public AudioClip sfxProjectileHit;
    public AudioClip sfxKO;
    public AudioClip sfxBigExplode;
    /// <summary>
    /// Starts at 50 rather than 0, so the first cycle begins inside the 30–80 turning window,
    /// before the warning at 60.
    /// </summary>
    private float shootTimer = 50;
    public float shotVelocityX = 7;
    public float shotVelocityY = 6;
    public float shotGravity = -0.5f;
    public float shotDuration = 120;

    public float speed = 1;
    public AudioClip[] sfxExplode = new AudioClip[3];
    [HeaderAttribute("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    /// <summary>
    /// Frames of flash remaining, counted down in ShaderUpdate; hits set it to 2.
    /// </summary>
    private float flashTime = 0;
    private bool flashing = false;
    [HideInInspector]
    public Animator animator;
    private Renderer render;
    private bool hasShot;

    #region Start
    /// <summary>
    /// Outlines the weakpoint hitbox in the editor as four lines, with its edges offset from the
    /// transform position.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 lineStart = new Vector3(), lineEnd = new Vector3();
        lineStart.z = 0; lineEnd.z = 0;
        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0, 1);
            lineStart.x = transform.position.x + hbWeakpoint.left; lineEnd.x = transform.position.x + hbWeakpoint.right;
            lineStart.y = transform.position.y + hbWeakpoint.top; lineEnd.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(lineStart, lineEnd);
            lineStart.x = transform.position.x + hbWeakpoint.left; lineEnd.x = transform.position.x + hbWeakpoint.right;
            lineStart.y = transform.position.y + hbWeakpoint.bottom; lineEnd.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
            lineStart.x = transform.position.x + hbWeakpoint.left; lineEnd.x = transform.position.x + hbWeakpoint.left;
            lineStart.y = transform.position.y + hbWeakpoint.top; lineEnd.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
            lineStart.x = transform.position.x + hbWeakpoint.right; lineEnd.x = transform.position.x + hbWeakpoint.right;
            lineStart.y = transform.position.y + hbWeakpoint.top; lineEnd.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
        }
    }

    void Start()
    {
        for (int i = 0; i < chainSprites.Length; i++)
        {
            // Replaces each prefab reference with a clone and links it back to this enemy, so
            // later code only touches the clones.
            chainSprites[i] = Instantiate(chainSprites[i]);
            chainSprites[i].parentObject = this;
        }
        spikeballSprite = Instantiate(spikeballSprite);
        spikeballSprite.parentObject = this;
        // The held ball takes this enemy's faction so its block hitbox sides with the Macer.
        spikeballSprite.faction = faction;
        // The state is assigned before base.Start runs.
        state = State_Default;
        animator = GetComponent<Animator>();
        render = GetComponentInParent<Renderer>();

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }
    #endregion
    
    #region Update
    /// <summary>
    /// Counts down invincibility and runs the state only after the stage reports objects
    /// registered. It mirrors the sprite by flipping the sign of localScale.x for left facing.
    /// </summary>
    void Update()
    {
        //Perform Common Functions
        if (invincibility > 0) invincibility -= FPStage.deltaTime;

        //Perform State Actions
        if (FPStage.objectsRegistered && state != null) state();

        //Face direction
        if (direction == FPDirection.FACING_LEFT) transform.localScale = new Vector3(-1, 1, 1);
        else transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Damage is applied through DamageCheck, and only the weak-hit, kill and freeze results change
    /// anything here. On a kill, shootTimer is reset to 0 so State_Death can reuse it as a death
    /// clock. The chain is also cut loose before the held ball is handled.
    /// </summary>
    private void InteractWithObjects()
    {
        switch(DamageCheck())
        {
            case FPHitResult.HIT_WEAK:
                flashTime = 2;
                break;
            case FPHitResult.KILL:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                shootTimer = 0;
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                //Detach children
                for (int i = 0; i < chainSprites.Length; i++)
                {
                    chainSprites[i].detachFromParent = true;
                    chainSprites[i].parentObject = null;
                }
                Action_DetachSpikeball();
                break;
            case FPHitResult.FREEZE:
                // A freeze sets health to 1 and pauses the animator, which also stops the swing
                // because it follows animation time.
                health = 1;
                state = State_Frozen;
                animator.speed = 0;
                break;
        }
    }

    /// <summary>
    /// Switches to material 1 on the first frame that flashTime is positive and back to material 0
    /// on the first frame after it runs out. The flashing flag makes each swap happen once instead
    /// of every frame.
    /// </summary>
    private void ShaderUpdate()
    {
        if (this != null)
        {
            //Shader fun
            if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
            {
                flashTime -= FPStage.deltaTime;
                if (!flashing)
                {
                    render.material = FPResources.material[1];
                    flashing = true;
                }
            }
            else if (flashing && GetComponentInParent<Renderer>() != null)
            {
                render.material = FPResources.material[0];
                flashing = false;
            }
        }
    }
    #endregion

    #region States
    /// <summary>
    /// One cycle runs as follows: the timer rises by speed per frame, and the animator speed is
    /// taken from the timer. Between 30 and 80 the enemy turns to face the nearest player. Between
    /// 60 and 70 it posts a warning, and past 80 the ball reappears. Past 160, near the start of
    /// the animation loop, it throws and resets to 0.
    /// </summary>
    private void State_Default()
    {
        //Animator
        float animTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;

        //Basic action
        shootTimer += speed * FPStage.deltaTime;
        Action_SwingSpikeball();
        // Facing is locked outside this window, so the enemy commits to a direction before the
        // throw.
        if ((shootTimer > 30 && shootTimer < 80))
        {
            FPBaseObject player = null;
            float nearest = 10000;
            // Only horizontal distance counts. For example, players 30 and 50 units away leave the
            // enemy facing the one at 30.
            while (FPStage.ForEach(FPPlayer.classID, ref player))
            {
                float distance = Mathf.Abs(player.position.x - position.x);
                if (!frozen && distance < nearest)
                {
                    nearest = distance;
                    if (player.position.x < position.x)
                    {
                        direction = FPDirection.FACING_LEFT;
                    }
                    else
                    {
                        direction = FPDirection.FACING_RIGHT;
                    }
                }
            }
        }

        //Spawn spikeball midtway through animation
        if (shootTimer > 80 && animTime >= 0.75f && !spikeballSprite.GetComponent<SpriteRenderer>().enabled)
        {
            for (int i = 0; i < chainSprites.Length; i++) chainSprites[i].childSprite.enabled = true;
            spikeballSprite.GetComponent<SpriteRenderer>().enabled = true;
            spikeballSprite.hbBlock.enabled = true;
            WhiteBurst wb = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, spikeballSprite.position.x, spikeballSprite.position.y);
            wb.scale.x = 1;
            wb.scale.y = 1;
        }
        else
        {
            // Otherwise the ball blocks only while visible and at z ≤ 0, the near half of its
            // swing.
            spikeballSprite.hbBlock.enabled = spikeballSprite.GetComponent<SpriteRenderer>().enabled && spikeballSprite.transform.position.z <= 0;
        }
        // Animation ramps up with the timer. At 0 it is still, at 100 it plays at 0.75, and it
        // reaches full speed near 133.
        animator.speed = Mathf.Min(shootTimer * 0.0075f, 1);
        //Create warning half-way throw ball
        if (shootTimer > 60 && shootTimer < 70)
        {
            // Jumping 10 carries the timer past 70 at once, so only one warning is created per
            // cycle; for example, 61 becomes 71.
            shootTimer += 10;
            Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
            warning.parentObject = this;
            warning.warningBoxSize.x = 64;
            warning.warningBoxSize.y = 64;
            warning.top = false;
            warning.left = true;
            warning.right = true;
            warning.bottom = false;
            warning.duration = 90;
            warning.snapToParent = true;
            warning.parentOffset.x = 0;
            warning.parentOffset.y = 0;
        }
        //Throw ball if shot timer is high enough
        if (shootTimer > 160 && animTime <= 0.1f)
        {
            //Reset Timer
            shootTimer = 0;
            //Action
            Action_Throw();
        }

        InteractWithObjects();
        ShaderUpdate();
    }
    /// <summary>
    /// Builds the back and front ice block sprites at 1.25 scale once, on the first frame
    /// freezeTimer is positive. Damage checks keep running while frozen.
    /// </summary>
    private void State_Frozen()
    {
        if (frozen == false && freezeTimer > 0)
        {
            iceBlockBack = Instantiate(FPResources.childSprite[1]);
            iceBlockBack.parentObject = this;
            iceBlockBack.transform.localScale = new Vector3(1.25f, 1.25f, 1);
            iceBlock = Instantiate(FPResources.childSprite[0]);
            iceBlock.parentObject = this;
            iceBlock.transform.localScale = new Vector3(1.25f, 1.25f, 1);
            frozen = true;
        }
        InteractWithObjects();
        ShaderUpdate();
    }
    private void State_Death()
    {
        //Animation
        animator.speed = 0;
        // shootTimer was reset to 0 by the kill, so here it measures time since death.
        shootTimer += FPStage.deltaTime;

        // A smoke puff, flash and random explosion sound fire while the timer is within the first
        // unit of each 6-unit span, for example from 0 to 1 and from 6 to 7.
        if (Mathf.Repeat(shootTimer, 6) < 1)
        {
            FPStage.CreateStageObject(SmokeBlast.classID, position.x + UnityEngine.Random.Range(-24.0f, 24.0f), position.y + UnityEngine.Random.Range(-24.0f, 24.0f));
            flashTime = 2;
            FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
        }
        if (shootTimer > 10)
        {
            //Scramble debris sprites
            if (debrisSprites.Length > 0)
            {
                // Each slot swaps with a random slot at or after it, so the debris sprites are
                // reordered before they are assigned to outward lanes.
                for (int t = 0; t < debrisSprites.Length; t++)
                {
                    Sprite temp = debrisSprites[t];
                    int r = UnityEngine.Random.Range(t, debrisSprites.Length);
                    debrisSprites[t] = debrisSprites[r];
                    debrisSprites[r] = temp;
                }
            }

            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }
            FPStage.CreateStageObject(Shade.classID, position.x, position.y);
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            // After about 10 units the enemy leaves debris, a shade and an explosion, and removes
            // itself.
            FPStage.DestroyStageObject(this);
        }
        ShaderUpdate();
    }
    #endregion

    #region Actions
    /// <summary>
    /// Places the chain links and ball on a circle from the loop phase animTime × 360°. Cosine
    /// gives the horizontal offset, and sine gives depth, brightness and scale. For example, at
    /// animTime 0.25 the sine is 1, so link 2 gets zOffset −3, scale 1.15 and brightness 1.5.
    /// </summary>
    private void Action_SwingSpikeball()
    {
        //Action
        float animTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
        // Ranges from 0.5 to 1.5, brightest at a quarter of the loop and darkest at three
        // quarters.
        float brightness = Mathf.Sin(Mathf.Deg2Rad * animTime * 360.0f) * 0.5f + 1;

        //Arm
        for (int i = 0; i < chainSprites.Length; i++)
        {
            // Link i sits (i+1)×12 units out, so at animTime 0 the first three links sit at 12, 24
            // and 36.
            chainSprites[i].xOffset = Mathf.Cos(Mathf.Deg2Rad * animTime * 360.0f) * (i + 1) * 12;

            if (direction == FPDirection.FACING_LEFT)
                chainSprites[i].xOffset *= -1;

            chainSprites[i].yOffset = -4;
            chainSprites[i].zOffset = Mathf.Sin(Mathf.Deg2Rad * animTime * 360.0f) * -(i + 1);

            chainSprites[i].childSprite.color = new Color(brightness, brightness, brightness, 1);
            chainSprites[i].transform.localScale = new Vector3(1 + chainSprites[i].zOffset * -0.05f, 1 + chainSprites[i].zOffset * -0.05f, 1);
        }
        //Spikeball
        if (direction == FPDirection.FACING_LEFT)
            spikeballSprite.position.x = position.x + Mathf.Cos(Mathf.Deg2Rad * animTime * 360.0f) * (chainSprites.Length + 2) * -12;
        else
            spikeballSprite.position.x = position.x + Mathf.Cos(Mathf.Deg2Rad * animTime * 360.0f) * (chainSprites.Length + 2) * 12;

        spikeballSprite.position.y = position.y - 4;

        spikeballSprite.transform.position = new Vector3(position.x, position.y, transform.position.z - Mathf.Sin(Mathf.Deg2Rad * animTime * 360.0f) * (chainSprites.Length + 2));
        spikeballSprite.GetComponent<SpriteRenderer>().color = new Color(brightness, brightness, brightness, 1);
        spikeballSprite.scale = new Vector3(1 + spikeballSprite.transform.position.z * -0.05f, 1 + spikeballSprite.transform.position.z * -0.05f, 1);

        // The held ball's horizontal velocity follows the negated cosine of the phase, so with
        // shotVelocityX 7 it is −7 at animTime 0.
        spikeballSprite.velocity.x = Mathf.Cos(Mathf.Deg2Rad * animTime * 360.0f) * -shotVelocityX;
    }
    /// <summary>
    /// Fires a new MacerBall from where the held ball is and hides the held ball and chain. It
    /// attaches a 200-frame warning to the thrown ball and restarts the "Default" animation at time
    /// 0, which starts a new swing loop.
    /// </summary>
    private void Action_Throw()
    {
        //Action
        float animTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
        MacerBall ball = (MacerBall)FPStage.CreateStageObject(MacerBall.classID, spikeballSprite.position.x, spikeballSprite.position.y);
        ball.parentObject = null;
        // Since the throw happens at animTime ≤ 0.1, the cosine is about 0.81 to 1, so the
        // horizontal speed is nearly shotVelocityX before facing is applied.
        ball.velocity.x = Mathf.Cos(Mathf.Deg2Rad * animTime * 360.0f) * shotVelocityX;

        if (direction == FPDirection.FACING_LEFT)
            ball.velocity.x *= -1;

        ball.velocity.y = shotVelocityY;
        ball.explodeTimer = shotDuration;
        ball.gravityStrength = shotGravity;
        Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
        warning.parentObject = ball;
        warning.warningBoxSize.x = 64;
        warning.warningBoxSize.y = 64;
        warning.top = true;
        warning.left = true;
        warning.right = true;
        warning.bottom = true;
        warning.duration = 200;
        warning.snapToParent = true;
        warning.parentOffset.x = 0;
        warning.parentOffset.y = 0;

        for (int i = 0; i < chainSprites.Length; i++) chainSprites[i].childSprite.enabled = false;
        spikeballSprite.GetComponent<SpriteRenderer>().enabled = false;
        spikeballSprite.hbBlock.enabled = false;
        FPAudio.PlaySfx(sfxShoot);

        //Reset animation
        animator.Play("Default", -1, 0);
    }

    /// <summary>
    /// Launches a free ball with the same throw settings only if the held ball was visible. The
    /// held ball object is destroyed either way.
    /// </summary>
    private void Action_DetachSpikeball()
    {
        if (spikeballSprite.GetComponent<SpriteRenderer>().enabled)
        {
            //Action
            float animTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
            MacerBall ball = (MacerBall)FPStage.CreateStageObject(MacerBall.classID, spikeballSprite.position.x, spikeballSprite.position.y);
            ball.parentObject = null;
            ball.velocity.x = Mathf.Cos(Mathf.Deg2Rad * animTime * 360.0f) * shotVelocityX;
            if (direction == FPDirection.FACING_LEFT)
                ball.velocity.x *= -1;
            ball.velocity.y = shotVelocityY;
            ball.explodeTimer = shotDuration;
            ball.gravityStrength = shotGravity;
        }
        Destroy(spikeballSprite.gameObject);
    }
    /// <summary>
    /// Debris n aims at lane −8 + (n+0.5)×16/count, plus a random ±8. With 4 sprites the lanes are
    /// −6, −2, 2 and 6. Vertical speed is a random 8 to 20, minus 0.75 of the horizontal speed's
    /// size, so wider pieces fly lower.
    /// </summary>
    private void Action_Debris(int sprite)
    {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        debris.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f) - 8 + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
        debris.velocity.y = UnityEngine.Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }
    #endregion
}
