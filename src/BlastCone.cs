/*
 * Flying turret enemy that bobs around its spawn height, faces the nearest player, and runs a
 * timed firing cycle that lobs two arcing shots. Update runs the delegate held in state each
 * frame. The float and shooting states call InteractWithObjects for damage and turret height, then
 * ShaderUpdate for the hit flash. A killing blow switches to a falling, spinning death state. When
 * that state touches terrain, it scatters shuffled debris, releases crystals, spawns an explosion,
 * and removes itself along with its two child sprites.
 */
using UnityEngine;

public class BlastCone : FPBaseEnemy {

    
	/// <summary>
	/// Type ID returned by FPStage registration in Start; it is static, so every instance shares
	/// it.
	/// </summary>
	public static int classID;
    [Header("BlastCone Settings")]
    public FPChildSprite jetpackSprite;
    public FPChildSprite turretSprite;
    public RuntimeAnimatorController projectileAnimator;
    [Header("Sfx Settings")]
    public AudioClip sfxShoot;
    public AudioClip sfxProjectileHit;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    private Renderer render;
    private float floatStep;
    private float startY;
    /// <summary>
    /// Turret height goal. InteractWithObjects aims at this value plus 64, and the firing cycle
    /// flips its sign to move the turret between 96 and 32.
    /// </summary>
    private float turretTargetY = 32;
    /// <summary>
    /// Current turret height, eased toward the goal and used as the turret sprite's base y offset.
    /// Starting at 84, it rises to 96 at 4 units per frame-time unit.
    /// </summary>
    private float turretY = 84; 
    private float flashTime;
    private bool flashing;
    /// <summary>
    /// Starting at 30 means the first firing cycle begins after about 20 units, not the full 50
    /// that later cycles wait.
    /// </summary>
    private float shootTimer = 30;
    public float shotVelocityX = 7;
    public float shotVelocityY = 6;
    public float shotGravity = -0.5f;
    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    /// <summary>
    /// Editor outline of the weak-point hitbox while the object is selected, drawn as four edges
    /// offset from the object position.
    /// </summary>
    private void OnDrawGizmosSelected()
	{
		Vector3 start, end;
		start.z = 0;
		end.z = 0;
        
		if(hbWeakpoint.visible)
		{

			Gizmos.color = new Color(0.75f, 0, 0);
			start.x = transform.position.x + hbWeakpoint.left;
			end.x = transform.position.x + hbWeakpoint.right;
			start.y = transform.position.y + hbWeakpoint.top;
			end.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(start, end);
			start.x = transform.position.x + hbWeakpoint.left;
			end.x = transform.position.x + hbWeakpoint.right;
			start.y = transform.position.y + hbWeakpoint.bottom;
			end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
			start.x = transform.position.x + hbWeakpoint.left;
			end.x = transform.position.x + hbWeakpoint.left;
			start.y = transform.position.y + hbWeakpoint.top;
			end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
			start.x = transform.position.x + hbWeakpoint.right;
			end.x = transform.position.x + hbWeakpoint.right;
			start.y = transform.position.y + hbWeakpoint.top;
			end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
		}
		
	}

    void Start() {

        //Instantiate child objects
        jetpackSprite = Instantiate(jetpackSprite);
        jetpackSprite.parentObject = this;

        turretSprite = Instantiate(turretSprite);
        turretSprite.parentObject = this;

        // The float states set position.y from this spawn height each frame rather than
        // accumulating.
        startY = transform.position.y;

        render = GetComponentInParent<Renderer>();

        state = State_Default;

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, (int)CLASSES.ENEMY); objectID = classID;
    }

    // Update is called once per frame
    void Update () {

        //Invincibility countdown timer
        if(invincibility > 0) {invincibility -= FPStage.deltaTime;}

        //Run current pseudo-state
        if(FPStage.objectsRegistered)
        {
            // States run only after FPStage reports that objects are registered, so nothing moves
            // or checks damage before then.
            if(state != null)
                state();
        }

        //Left and right
        if (direction == FPDirection.FACING_LEFT)
        {
            scale.x = -1;
        }
        else
        {
            scale.x = 1;
        }

    }

    //Performs collision actions.
    private void InteractWithObjects()
    {

        //Float turret to targeted spot
        float useTargetY = turretTargetY + 64;
        // Min and Max stop the last step exactly at the goal. For example, from 94 with a 4-unit
        // step, the turret stops at 96 instead of 98.
        if (turretY < useTargetY)
            turretY = Mathf.Min(turretY + (4 * FPStage.deltaTime), useTargetY);
        else if (turretY > useTargetY)
            turretY = Mathf.Max(turretY - (4 * FPStage.deltaTime), useTargetY);

        //If got hit
        switch(DamageCheck())
        {
            // Any hit starts a 2-unit flash that ShaderUpdate counts down.
            case FPHitResult.HIT_WEAK://Weakened from attack
                flashTime = 2.0f;
                break;
            case FPHitResult.KILL://Killing Blow
                flashTime = 2.0f;

                FPAudio.PlaySfx(sfxKO);

                state = State_Death;
                // Keeps updating off screen so the fall and terrain explosion still happen.
                // Invincibility then blocks further hits for 20 units.
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                invincibility = 20.0f;
                break;
            case FPHitResult.FREEZE://Frozen
                health = 1;
                state = State_Frozen;

                break;

        }

    }

    //Handle shader updates here
    private void ShaderUpdate()
    {
        // Materials are swapped only when the flash state changes: the flash material is set once
        // when a flash starts, and the default is restored once flashTime runs out.
        if (this != null)
        {
            if(flashTime > 0 && GetComponentInParent<Renderer>() != null)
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
                render.material.hideFlags = HideFlags.DontSave;
                render.material = FPResources.material[0];
                flashing = false;
            }
        }
        
    }

    //=========Pseudo-states on next lines==========

    private void State_Default()
    {
        //Float
        floatStep += 10f * FPStage.deltaTime;
        // floatStep is an angle in degrees, wrapped to 0 to 360. The body and jetpack bob by up to
        // 4 units and the turret by up to 6 above turretY, so at 90 degrees the turret sits 6
        // above its height.
        if (floatStep >= 360) { floatStep -= 360; }
        position.y = startY + (Mathf.Sin(floatStep * Mathf.Deg2Rad) * 4);
        jetpackSprite.yOffset = Mathf.Sin(floatStep * Mathf.Deg2Rad) * 4;
        turretSprite.yOffset = turretY + (Mathf.Sin(floatStep * Mathf.Deg2Rad) * 6);

        //Get direction
        DirCheck();

        //Shooting timer
        shootTimer += FPStage.deltaTime;
        if(shootTimer > 50)
        {
            shootTimer = 0;
            state = State_Shooting;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    /// <summary>
    /// The bob speeds up to 18 degrees per unit. Windows on shootTimer: 20 to 30 fires, 50 to 60
    /// flips the turret and re-aims, 90 to 100 fires again, and past 110 the enemy returns to
    /// State_Default.
    /// </summary>
    private void State_Shooting()
    {
        
        //Float
        floatStep += 18f * FPStage.deltaTime;
        if (floatStep >= 360) { floatStep -= 360; }
        position.y = startY + (Mathf.Sin(floatStep * Mathf.Deg2Rad) * 4);
        jetpackSprite.yOffset = Mathf.Sin(floatStep * Mathf.Deg2Rad) * 4;
        turretSprite.yOffset = turretY + (Mathf.Sin(floatStep * Mathf.Deg2Rad) * 6);

        //Shooting timer
        shootTimer += FPStage.deltaTime;

        //Stop
        if (shootTimer > 110)
        {
            shootTimer = 0;
            state = State_Default;
        }
        else if (shootTimer > 90 && shootTimer < 100)//Fire projectile forward
        {
            // Adding 10 pushes the timer past its 10-unit window, so each window acts once per
            // cycle. For example, 21 becomes 31, and nothing else matches until 50.
            shootTimer += 10;
            Action_Shoot();
        }
        else if (shootTimer > 50 && shootTimer < 60)//Swap to fire backwards
        {
            shootTimer += 10;
            // The turret then eases from 96 to 32 over later frames, and DirCheck re-aims at the
            // nearest player before the second shot.
            turretTargetY *= -1;
            DirCheck();
        }
        else if (shootTimer > 20 && shootTimer < 30)//Fire projectile backwards
        {
            shootTimer += 10;
            Action_Shoot();
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Frozen()
    {
        // Ice sprites are created once per freeze, because frozen is set right after and later
        // frames skip this block.
        if (!frozen && freezeTimer > 0)
        {
            //generate temporary ice objects if unfrozen
            iceBlockBack = Instantiate(FPResources.childSprite[1]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6.0f;
            iceBlock = Instantiate(FPResources.childSprite[0]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6.0f;
            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Death()
    {
        // Gravity of 0.3 per unit pulls the fall speed down, while the spin advances by
        // deathSpinSpeed each frame.
        velocity.y -= 0.3f * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        angle -= deathSpinSpeed;

        // A further KILL only replays the flash and sound; a freeze can still move the enemy to
        // State_Frozen.
        switch (DamageCheck())
        {
            case FPHitResult.KILL://Killing Blow
                flashTime = 2.0f;

                FPAudio.PlaySfx(sfxKO);

                frozen = false;

                break;
            case FPHitResult.FREEZE://Frozen
                health = 1;
                state = State_Frozen;

                break;

        }

        //Explode on terrain
        if (FPCollision.CheckTerrainCircle(this, 24))
        {

            //Shuffle debris sprites
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                // Fisher–Yates shuffle. The int overload of Random.Range excludes the upper bound,
                // so each slot swaps with itself or a later slot.
                Sprite store = debrisSprites[i];
                int swapIndex = Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[swapIndex];
                debrisSprites[swapIndex] = store;
            }

            

            //Debris
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }

            //Release crystals
            Action_ReleaseCrystals();

            Destroy(jetpackSprite.gameObject);
            Destroy(turretSprite.gameObject);

            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

            FPStage.DestroyStageObject(this);

            FPAudio.PlaySfx(sfxExplode);

        }

        ShaderUpdate();
    }

    //=========Get direction towards the nearest player==========
    private void DirCheck()
    {
        // Faces the player with the smallest horizontal distance. Players 10000 or more away are
        // ignored, and a tie keeps the first one found. The facing stays unchanged when there is
        // no player or while frozen.
        FPBaseObject obj = null;
        float closestDist = 10000;
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            float useDist = Mathf.Abs(obj.position.x - position.x);
            if(!frozen)
            if (useDist < closestDist)
            {
                closestDist = useDist;
                if (obj.position.x < position.x)
                    direction = FPDirection.FACING_LEFT;
                else
                    direction = FPDirection.FACING_RIGHT;
            }
        }
    }

    //=========Atack actions on next lines==========
    
    private void Action_Shoot()
    {

        // The shot spawns at the body's x and the turret's world y. It is then moved 16 units to
        // the facing side with a matching horizontal speed, and arcs under shotGravity.
        ProjectileBasic newProjectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, turretSprite.transform.position.y);

        //Animator
        newProjectile.animatorController = projectileAnimator;
        newProjectile.animator = newProjectile.GetComponent<Animator>();
        newProjectile.animator.runtimeAnimatorController = newProjectile.animatorController;

        //Inherit angle
        newProjectile.direction = direction;
        newProjectile.angle = 0;

        newProjectile.attackPower = 5;

        //velocity
        newProjectile.velocity.y = shotVelocityY;

        newProjectile.gravityStrength = shotGravity;

        newProjectile.explodeTimer = 60;
        newProjectile.explodeType = FPExplodeType.WHITEBURST;

        newProjectile.sfxExplode = sfxProjectileHit;

        newProjectile.parentObject = this;
        newProjectile.faction = faction;

        if (direction == FPDirection.FACING_LEFT)
        {
            newProjectile.position.x -= 16;
            newProjectile.velocity.x = -shotVelocityX;

        }
        else
        {
            newProjectile.position.x += 16;
            newProjectile.velocity.x = shotVelocityX;
        }

      FPAudio.PlaySfx(sfxShoot);
      
    }

    private void Action_ReleaseCrystals()
    {

        // Three crystals leave at 55, 90 and 125 degrees with speed 5, giving about (2.87, 4.10),
        // (0, 5) and (-2.87, 4.10).
        for (float i = 55; i <= 125; i += 35)
        {
            ItemCrystal newCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
            newCrystal.state = newCrystal.State_Released;
            newCrystal.velocity.x = Mathf.Cos(i * Mathf.Deg2Rad) * 5.0f;
            newCrystal.velocity.y = Mathf.Sin(i * Mathf.Deg2Rad) * 5.0f;
        }

    }

    private void Action_Debris(int sprite)
    {
        Debris newObject = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        
        
        // Horizontal speed is spread by index. With 4 sprites each slot is 4 wide, so index 0
        // centers at -6 and index 3 at 6, plus a random -8 to 8. Upward speed of 8 to 20 loses
        // three quarters of the horizontal speed, so a vx of -6 gives 3.5 to 15.5.
        newObject.velocity.x = Random.Range(-8f, 8f) - 8f + ((sprite + 0.5f) * (16f / debrisSprites.Length));
        newObject.velocity.y = Random.Range(8f, 20f) - (Mathf.Abs(newObject.velocity.x) * 0.75f);
        newObject.gravityStrength = -0.7f;


        newObject.debrisSprite = debrisSprites[sprite];

    }
}
