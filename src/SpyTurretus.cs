/*
 * A hovering enemy that sweeps sideways on a sine wave while its centre line drifts up and down
 * between patrol bounds, and fires a pair of projectiles when the nearest player is roughly level
 * with it. Update runs whichever State_ method the state delegate holds. Each live state calls
 * Levitate for movement, InteractWithObjects for damage and ShaderUpdate for the hit flash.
 * shootTimer is shared by the default and shooting states: it counts down to arm a volley and then
 * up to time it. On death the enemy falls and spins until it touches terrain, then bursts into
 * debris.
 */
using UnityEngine;
using System.Linq;
public class SpyTurretus : FPBaseEnemy {
	/// <summary>
	/// Type ID from FPStage.RegisterObjectType; every instance's Start overwrites it and copies it
	/// into objectID.
	/// </summary>
	public static int classID;
	Vector2 start;
	/// <summary>
	/// Position of the nearest player by horizontal distance, refreshed at the end of each
	/// State_Default tick, so the firing check uses the previous tick's value.
	/// </summary>
	Vector2 target;
	float targetSensitivity = 20;
	/// <summary>
	/// Centre line of the vertical patrol; Levitate adds an 8-unit bob on top of it, so the firing
	/// window and patrol bounds ignore the bob.
	/// </summary>
	float actualY;
	/// <summary>
	/// Counts down in State_Default as a cooldown starting at 30, then counts up from 0 in
	/// State_Shooting as the volley clock.
	/// </summary>
	float shootTimer = 30;
	float flashTime;
	/// <summary>
	/// True while the flash material is applied, so ShaderUpdate swaps materials only on
	/// transitions.
	/// </summary>
	bool flashing;
	bool hasShot;
	[HideInInspector]
	public Animator animator;
	Renderer render;
	[Header("SpyTurretus Settings")]
	public float patrolWidth;
	public float patrolHeight;
	public float patrolSpeedX;
	public float patrolSpeedY;
	public float patrolOffsetX;
	public float patrolOffsetY;

	public RuntimeAnimatorController projectileAnimator;
	public float shotVelocityX = 7;
	public float shotVelocityY = 6;

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

/// <summary>
/// Editor outline: the weakpoint hitbox as a red rectangle, and the patrol area as a white box
/// twice patrolWidth by twice patrolHeight, centred on the current transform.
/// </summary>
void OnDrawGizmosSelected() {
	if(hbWeakpoint.visible) {
		Vector3 p1 = new Vector3(), p2 = new Vector3();
		Gizmos.color = new Color(0.75f, 0.0f, 0.0f,1.0f);
		p1.x = transform.position.x + hbWeakpoint.left;
		p2.x = transform.position.x + hbWeakpoint.right;
		p1.y = transform.position.y + hbWeakpoint.top;
		p2.y = transform.position.y + hbWeakpoint.top;
		Gizmos.DrawLine (p1, p2);
		p1.x = transform.position.x + hbWeakpoint.left;
		p2.x = transform.position.x + hbWeakpoint.right;
		p1.y = transform.position.y + hbWeakpoint.bottom;
		p2.y = transform.position.y + hbWeakpoint.bottom;
		Gizmos.DrawLine (p1, p2);
		p1.x = transform.position.x + hbWeakpoint.left;
		p2.x = transform.position.x + hbWeakpoint.left;
		p1.y = transform.position.y + hbWeakpoint.top;
		p2.y = transform.position.y + hbWeakpoint.bottom;
		Gizmos.DrawLine (p1, p2);
		p1.x = transform.position.x + hbWeakpoint.right;
		p2.x = transform.position.x + hbWeakpoint.right;
		p1.y = transform.position.y + hbWeakpoint.top;
		p2.y = transform.position.y + hbWeakpoint.bottom;
		Gizmos.DrawLine (p1, p2);
	}

	Gizmos.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	Vector3 gizmoCubeCenter=new Vector3(), gizmoCubeDim = new Vector3();
	gizmoCubeCenter.z = 0;
	gizmoCubeDim.z = 1;
	gizmoCubeDim.y = patrolHeight*2;
	gizmoCubeDim.x = patrolWidth*2;
	gizmoCubeCenter.y = transform.position.y;
	gizmoCubeCenter.x = transform.position.x;
	Gizmos.DrawWireCube (gizmoCubeCenter, gizmoCubeDim);

}

void Start() {
	start.x = transform.position.x;
	start.y = transform.position.y;
	actualY = transform.position.y;
	// Starts moving down; State_Default reverses velocity.y at either patrol bound.
	velocity.y = -patrolSpeedY;
	state = State_Default;

	animator = GetComponent<Animator> ();
	render = GetComponentInParent<Renderer> ();
	base.Start();
	// Registration happens after base.Start, and its result becomes this object's ID.
	classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
	objectID = classID;
}	

void Update() {

	if(invincibility > 0) {
		invincibility -= FPStage.deltaTime;
	}	

	// States run only once the stage has registered its objects. Facing is mirrored into scale.x
	// afterwards, so any turn made by this tick's state shows at once.
	if(FPStage.objectsRegistered && state != null) state();	
		if(direction == FPDirection.FACING_LEFT) {
		scale.x = -1;
	} else {
		scale.x = 1;
	}
}

void InteractWithObjects() {
	// Maps the DamageCheck result to a reaction; results not listed are ignored.
	switch(DamageCheck()) {
	default: break;
	case FPHitResult.HIT_WEAK:
		flashTime = 2;
		break;
	case FPHitResult.KILL:
		flashTime = 2;
		FPAudio.PlaySfx(sfxKO);
		state = State_Death;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		invincibility = 20; // can no longer touch player
		break;
	case FPHitResult.FREEZE:
		// Freezing resets health to 1 and hands control to State_Frozen, which builds the ice
		// blocks.
		health = 1;
		state = State_Frozen;
		animator.speed = 0; //freeze animator
		break;
	}	
}

/// <summary>
/// flashTime counts down each tick. While it is positive, FPResources.material[1] is set once; when
/// it runs out, material[0] is restored once. With flashTime 2 and deltaTime 1, the flash lasts two
/// ticks.
/// </summary>
void ShaderUpdate() {
	if(this != null) {
		if (flashTime > 0) {
			flashTime -= FPStage.deltaTime;
            if (!flashing && GetComponentInParent<Renderer>() != null)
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

void State_Default() {
	// Vertical drift moves the centre line rather than position; Levitate turns it into
	// position.y.
	actualY += velocity.y * FPStage.deltaTime;
	shootTimer -= FPStage.deltaTime;
	Levitate ();
	// Fires only after the cooldown, and only while the last-seen player is within 250 units
	// horizontally and within targetSensitivity of actualY. For example, actualY 100 with target.y
	// 115 passes, but 125 fails. shootTimer is zeroed because State_Shooting counts up from it.
	if(shootTimer <= 0 && position.x > target.x - 250 && position.x < target.x + 250 && actualY > target.y - targetSensitivity && actualY < target.y + targetSensitivity) {
		shootTimer = 0;
		hasShot = false;
		animator.Play("Open");
		state = State_Shooting;
	}
	// Reverses when moving up past start.y + patrolHeight or moving down past start.y -
	// patrolHeight.
	if(velocity.y > 0 && actualY > start.y + patrolHeight || velocity.y < 0 && actualY < start.y - patrolHeight ) {
		velocity.y = velocity.y * -1;
	}
	FPBaseObject player = null;
	float closest = 10000; //distance fails if player is more than 10,000 units away, but that should never happen
	// Only the player with the smallest horizontal distance sets both facing and target.
	while ( FPStage.ForEach( FPPlayer.classID , ref player ) )
	{	float newDist = Mathf.Abs(player.position.x - position.x);
		if(newDist < closest) {
			closest = newDist;
			if(player.position.x < position.x) direction = FPDirection.FACING_LEFT;
			else direction = FPDirection.FACING_RIGHT;
			target.x = player.position.x;
			target.y = player.position.y;
		}
    }
    
	InteractWithObjects();
	ShaderUpdate ();
}

void State_Shooting() {
	Levitate();
	// Volley timeline from 0: the first shot comes once past 22.5 and the second once past 40.
	// After the second shot the timer jumps to 100, so that branch cannot repeat. Past 120 the
	// turret closes and re-arms with a cooldown of 30.
	shootTimer += FPStage.deltaTime;
	if(!hasShot && shootTimer > 22.5f) {
		if (direction == FPDirection.FACING_RIGHT)
        {
            // The first shot spawns on the facing side and the second on the far side; Shoot then
            // pushes each one 32 further in the facing direction. Facing right, 28+32 puts the
            // first at x+60 and -16+32 puts the second at x+16.
            Shoot(28);
        }
		else
        {
            Shoot(-28);
        }
		hasShot = true;
	}
	if(shootTimer > 40 && shootTimer < 100) {
		if (direction == FPDirection.FACING_RIGHT)
        {
            Shoot(-16);
        }
		else
        {
            Shoot(16);
        }
		shootTimer = 100;
	}
	if(shootTimer > 120) {
		shootTimer = 30;
		animator.Play("Close");
		state = State_Default;
	}
	
	InteractWithObjects();
	ShaderUpdate ();
}

/// <summary>
/// Horizontal motion is an absolute sine sweep around start.x, advancing patrolSpeedX degrees per
/// tick with amplitude patrolWidth; patrolOffsetX 90 gives start.x + patrolWidth. Vertical position
/// is actualY plus a bob of amplitude 8 at 4 degrees per tick, one cycle per 90 ticks. Both phases
/// wrap at 360.
/// </summary>
void Levitate() {
	patrolOffsetX += FPStage.deltaTime*patrolSpeedX;
	if(patrolOffsetX >= 360) {
		patrolOffsetX -= 360;
	}
	position.x = start.x + Mathf.Sin(patrolOffsetX*Mathf.Deg2Rad)*patrolWidth;
	patrolOffsetY += FPStage.deltaTime*4;
	if(patrolOffsetY >= 360) {
		patrolOffsetY -= 360;
	}
	position.y = actualY + Mathf.Sin(patrolOffsetY*Mathf.Deg2Rad)*8;
}

void Shoot(float xOffset) {
	// The projectile moves at shotVelocityX toward the facing side with shotVelocityY vertically,
	// and takes this enemy as parent and its faction. The half-width white burst stays at the
	// unshifted spawn point.
	ProjectileBasic proj = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID , position.x+xOffset,position.y);
	proj.animatorController = projectileAnimator;
	proj.animator = proj.GetComponent<Animator> ();
	proj.animator.runtimeAnimatorController = proj.animatorController;
	proj.direction = this.direction;
	proj.angle = 0;
	proj.velocity.y = shotVelocityY;
	proj.explodeType = FPExplodeType.WHITEBURST;	
	proj.sfxExplode = sfxProjectileHit;
	proj.parentObject = this;
	proj.faction = faction;
		if (direction == FPDirection.FACING_LEFT)
        {
            proj.position.x -= 32;
			proj.velocity.x = -shotVelocityX;
		}
		else
        {
            proj.position.x += 32;
			proj.velocity.x = shotVelocityX;
		}
	WhiteBurst wb = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID , position.x+xOffset,position.y);
	wb.scale.x = 0.5f;
	FPAudio.PlaySfx(sfxShoot);
}	

void State_Frozen() {
	if(!frozen && freezeTimer > 0) {
		iceBlockBack = Instantiate(FPResources.childSprite[1]);
		iceBlockBack.parentObject = this;
		iceBlock = Instantiate(FPResources.childSprite[0]);
		iceBlock.parentObject = this;
		frozen = true;
	}		
	InteractWithObjects();
	ShaderUpdate ();
}

void State_Death() {
	// Falls from its current velocity with gravity 0.3 per tick, turning by deathSpinSpeed each
	// tick.
	velocity.y -= 0.3f*FPStage.deltaTime;
	position.x += velocity.x*FPStage.deltaTime;
	position.y += velocity.y*FPStage.deltaTime;
	angle -= deathSpinSpeed;
	// Damage logic changed in death state
	switch(DamageCheck()) {
		default: break;
		case FPHitResult.KILL:
		flashTime = 2;
		FPAudio.PlaySfx(sfxKO);
		frozen = false;
		break;
		case FPHitResult.FREEZE:
		health = 1;
		state = State_Frozen;
		animator.speed = 0; //freeze animator
		break;
	}
	// On terrain contact within radius 24, the debris sprites are shuffled in place by swapping
	// each slot with a random slot at or after it. One Debris then spawns per sprite, followed by
	// the explosion, removal and sound.
	if(FPCollision.CheckTerrainCircle(this,24f)) {
		for(int s = 0; s < debrisSprites.Length; s++) {
			Sprite t = debrisSprites[s];
			int rand = Random.Range(s, debrisSprites.Length);
			debrisSprites[s] = debrisSprites[rand];
			debrisSprites[rand] = t;
		}
		for(int d = 0; d < debrisSprites.Length; d++) {
			Action_Debris(d);
		}
		FPStage.CreateStageObject(Explosion.classID,position.x,position.y);
		FPStage.DestroyStageObject(this);
		FPAudio.PlaySfx(sfxExplode);
	}
	ShaderUpdate();
}

void Action_Debris(int sprite)
{
	Debris obj = (Debris) FPStage.CreateStageObject(Debris.classID, position.x, position.y);
	// Screen shake is raised to at least 10 and never lowered.
	FPCamera.stageCamera.targetPlayer.screenShake=Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake,10);
	// Spreads pieces by index around a random base. With 4 sprites, index 0 centres at -6 and
	// index 3 at +6, each plus a random -8 to 8. Vertical speed is a random 8 to 20 minus 0.75 of
	// the horizontal speed's size, so faster sideways pieces rise less.
	obj.velocity.x = Random.Range(-8f, 8f) -8+(sprite+0.5f)*(16f/debrisSprites.Length);
	obj.velocity.y = Random.Range(8f, 20f) -Mathf.Abs(obj.velocity.x)*0.75f;
	obj.gravityStrength = -0.7f;
	obj.debrisSprite = debrisSprites[sprite];
	obj.playSound = true;
}

public void Action_PlaySound(AudioClip sfx) 
{
	FPAudio.PlaySfx (sfx);
}

}
