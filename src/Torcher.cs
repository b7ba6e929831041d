/*
 * A fixed turret that idles with a small head bob, then winds up and fires projectiles alternately
 * in opposite directions along its mounting angle. Its position is rebuilt every live tick in
 * InteractWithObjects from the spawn point, the offset vector and angle, so the states animate
 * offset rather than position. Start instantiates separate base and gun child sprites, which are
 * animated alongside the main sprite. shootTimer drives both the idle wait and the firing clock.
 * On death the turret falls until it hits terrain, then leaves debris, three crystals and an
 * explosion.
 */
using UnityEngine;
using System.Linq;
public class Torcher : FPBaseEnemy {
	public static int classID;
	Vector2 start;
	[HideInInspector]
	public Vector2 offset;
	/// <summary>
	/// Starts at 60, so the first volley comes 30 ticks after spawn, since State_Default fires past
	/// 90.
	/// </summary>
	float shootTimer = 60;
	float flashTime;
	bool flashing;
	bool hasShot;
	[HideInInspector]
	public Animator animator;
	SpriteRenderer spriteRenderer;
	Renderer render;
	/// <summary>
	/// Direction of the next projectile in degrees; it is reset to angle at each volley and turned
	/// 180 after every shot.
	/// </summary>
	float shotAngle;

	[Header("Torcher Settings")]
	public RuntimeAnimatorController projectileAnimator;
	public float shotVelocityX;
	public float shotVelocityY;
	public FPChildSprite baseSprite;
	public FPChildSprite gunSprite;
	public Sprite[] headFrames;
	public Sprite[] baseFrames;
	public Sprite[] gunFrames;

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

/// <summary>
/// Outlines the weakpoint hitbox in red and the blocking hitbox in green.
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
	if(hbBlock.visible) {
		Vector3 p1 = new Vector3(), p2 = new Vector3();
		Gizmos.color = new Color(0.0f, 0.75f, 0.0f,1.0f);
		p1.x = transform.position.x + hbBlock.left;
		p2.x = transform.position.x + hbBlock.right;
		p1.y = transform.position.y + hbBlock.top;
		p2.y = transform.position.y + hbBlock.top;
		Gizmos.DrawLine (p1, p2);
		p1.x = transform.position.x + hbBlock.left;
		p2.x = transform.position.x + hbBlock.right;
		p1.y = transform.position.y + hbBlock.bottom;
		p2.y = transform.position.y + hbBlock.bottom;
		Gizmos.DrawLine (p1, p2);
		p1.x = transform.position.x + hbBlock.left;
		p2.x = transform.position.x + hbBlock.left;
		p1.y = transform.position.y + hbBlock.top;
		p2.y = transform.position.y + hbBlock.bottom;
		Gizmos.DrawLine (p1, p2);
		p1.x = transform.position.x + hbBlock.right;
		p2.x = transform.position.x + hbBlock.right;
		p1.y = transform.position.y + hbBlock.top;
		p2.y = transform.position.y + hbBlock.bottom;
		Gizmos.DrawLine (p1, p2);
	}
}

void Start() {
	start.x = transform.position.x;
	start.y = transform.position.y;
	state = State_Default;

	// The prefab references are replaced by fresh instances parented to this enemy, so later
	// changes touch only this turret's copies.
	baseSprite = Instantiate(baseSprite);
	baseSprite.parentObject = this;
	gunSprite = Instantiate(gunSprite);
	gunSprite.parentObject = this;
	animator = GetComponent<Animator> ();
	spriteRenderer = GetComponent<SpriteRenderer> ();
	render = GetComponentInParent<Renderer> ();
	base.Start();
	classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
	objectID = classID;
}

void Update() {

	if(invincibility > 0) {
		invincibility -= FPStage.deltaTime;
	}	

	if(FPStage.objectsRegistered && state != null) state();
	if(direction == FPDirection.FACING_LEFT) {
		scale.x = -1;
	} else {
		scale.x = 1;
	}
}

/// <summary>
/// Besides damage, this places the turret each tick. At angle 0 the position is start + offset; at
/// angle 90 it is start.x - offset.y, start.y - offset.x.
/// </summary>
void InteractWithObjects() {
	position.x = start.x + Mathf.Cos(angle*Mathf.Deg2Rad) * offset.x + Mathf.Sin(angle*Mathf.Deg2Rad) * -offset.y;
	position.y = start.y + Mathf.Cos(angle*Mathf.Deg2Rad) * offset.y + Mathf.Sin(angle*Mathf.Deg2Rad) * -offset.x;
	// The base gets the opposite of offset.y, counteracting the head's bob and recoil on the base
	// sprite.
	baseSprite.yOffset = -offset.y;
	switch(DamageCheck()) {
	case FPHitResult.HIT_WEAK:
		flashTime = 2;
		break;
	// Result value 3 only plays the block sound.
	case 3:
		FPAudio.PlaySfx(sfxBlock);
		break;
	case FPHitResult.KILL:
		flashTime = 2;
		FPAudio.PlaySfx(sfxKO);
		baseSprite.parentObject = null;
		state = State_Death;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		break;
	case FPHitResult.FREEZE:
		health = 1;
		state = State_Frozen;
		animator.speed = 0; //freeze animator
		break;
	}	
}

/// <summary>
/// Counts flashTime down each tick, swapping to the flash material once when it is positive and
/// back once when it runs out.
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
	shootTimer+=FPStage.deltaTime;
	// Animates only when shootTimer mod 3 is at most 1. Frames advance every 6 units, so
	// shootTimer 62 picks frame 10 modulo the frame count. The bob has amplitude 1.5 and a period
	// of 30.
	if(Mathf.Repeat(shootTimer,3) <= 1) {
		offset.y = Mathf.Sin(shootTimer*Mathf.Deg2Rad*12f)*1.5f;
		spriteRenderer.sprite = headFrames[((int)(shootTimer/6f)%headFrames.Length)];
		baseSprite.childSprite.sprite = baseFrames[((int)(shootTimer/6f)%baseFrames.Length)];
	}
	// Past 90 the idle pose is reset and a volley starts, aimed along the current angle.
	if(shootTimer > 90) {
		shootTimer = 0;
		hasShot = false;
		offset.y = 0;
		spriteRenderer.sprite = headFrames[0];
		baseSprite.childSprite.sprite = baseFrames[0];
		shotAngle = angle;
		state = State_Shooting;
	}
	InteractWithObjects();
	ShaderUpdate ();
}

void State_Shooting() {
	shootTimer += FPStage.deltaTime;
	// Wind-up for the first 15 units: sin(18t degrees) reaches 1 at t=5 and -1 at t=15. offset.y
	// therefore goes from 0 to 10 and down to -10, while the body squashes by up to 10% and the
	// gun by up to 25%.
	if(shootTimer < 15) {
	offset.y = Mathf.Sin(shootTimer*Mathf.Deg2Rad*18) * 10;
	transform.localScale = new Vector3(((Mathf.Sin(shootTimer*Mathf.Deg2Rad*18))*-0.1f)+1,((Mathf.Sin(shootTimer*Mathf.Deg2Rad*18))*0.1f)+1,1); 
	gunSprite.transform.localScale = new Vector3(((Mathf.Sin(shootTimer*Mathf.Deg2Rad*18))*-0.25f)+1,((Mathf.Sin(shootTimer*Mathf.Deg2Rad*18))*0.25f)+1,1); 
	}
	else if(!hasShot) {
		hasShot = true;
		FPAudio.PlaySfx(sfxShoot);
	}
	else {
		// Recoil: offset.y jitters by 1 around -10 while both bodies stay widened and flattened.
		offset.y = Mathf.Sin(shootTimer*Mathf.Deg2Rad*70f)-10;
		transform.localScale = new Vector3(((Mathf.Sin(shootTimer*Mathf.Deg2Rad*70f))*-0.025f)+1.1f,((Mathf.Sin(shootTimer*Mathf.Deg2Rad*70f))*0.025f)+0.9f,1); 
		gunSprite.transform.localScale = new Vector3(((Mathf.Sin(shootTimer*Mathf.Deg2Rad*70f))*-0.025f)+1.25f,((Mathf.Sin(shootTimer*Mathf.Deg2Rad*70f))*0.025f)+0.975f,1); 
		gunSprite.childSprite.sprite = gunFrames[1];
	}
	// After 15, fires whenever shootTimer mod 3 is under 1. Each shot makes a dust puff at 45
	// units and a projectile at 50 units along shotAngle; both move along that angle, the dust at
	// half speed. shotVelocityX sets the speed on both axes.
	if(shootTimer > 15 && Mathf.Repeat(shootTimer,3) < 1)
	{
		Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID , position.x + Mathf.Cos(shotAngle*Mathf.Deg2Rad) * 45, position.y + Mathf.Sin(shotAngle*Mathf.Deg2Rad) * 45);
		dust.parentObject = null;
		dust.velocity.x = Mathf.Cos(shotAngle*Mathf.Deg2Rad) * shotVelocityX*0.5f;
		dust.velocity.y = Mathf.Sin(shotAngle*Mathf.Deg2Rad) * shotVelocityX*0.5f;
		dust.xOffset = 0;
		dust.yOffset = 0;
		dust.scale = new Vector3(1,1,1);

		ProjectileBasic proj = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID , position.x + Mathf.Cos(shotAngle*Mathf.Deg2Rad) * 50, position.y + Mathf.Sin(shotAngle*Mathf.Deg2Rad) * 50);
		proj.animatorController = projectileAnimator;
		proj.animator = proj.GetComponent<Animator> ();
		proj.animator.runtimeAnimatorController = proj.animatorController;
		proj.direction = this.direction;
		proj.angle = shotAngle;
		proj.velocity.x = Mathf.Cos(shotAngle*Mathf.Deg2Rad) * shotVelocityX;
		proj.velocity.y = Mathf.Sin(shotAngle*Mathf.Deg2Rad) * shotVelocityX;
		proj.explodeType = FPExplodeType.NONE; 
		proj.sfxExplode = null;
		proj.parentObject = this;
		proj.faction = faction;
		// Alternates direction: angle 0 fires right, the next shot 180 fires left, and so on.
		shotAngle += 180;
	}
	// Past 60 the scales, gun frame and aim are restored, and idling restarts from 0.
	if(shootTimer > 60) {
		shootTimer = 0;
		transform.localScale = new Vector3(1,1,1); 
		gunSprite.transform.localScale = new Vector3(1,1,1); 
		gunSprite.childSprite.sprite = gunFrames[0];
		shotAngle = angle;
		state = State_Default;
	}

	InteractWithObjects();
	ShaderUpdate ();
}

void State_Frozen() {
	// Ice blocks are created once, on the first frozen tick with freezeTimer running, raised 6
	// units.
	if(!frozen && freezeTimer > 0) {
		iceBlockBack = Instantiate(FPResources.childSprite[1]);
		iceBlockBack.parentObject = this;
		iceBlockBack.yOffset = 6;
		iceBlock = Instantiate(FPResources.childSprite[0]);
		iceBlock.parentObject = this;
		iceBlock.yOffset = 6;
		frozen = true;
	}		
	InteractWithObjects();
	ShaderUpdate ();
}

void State_Death() {
	velocity.y -= 0.3f*FPStage.deltaTime;
	position.x += velocity.x*FPStage.deltaTime;
	position.y += velocity.y*FPStage.deltaTime;
	angle -= deathSpinSpeed;
	// No DamageCheck runs while dying. On terrain contact within radius 24 the sprites are
	// shuffled, then debris, crystals and the explosion spawn. The gun sprite instance made in
	// Start is destroyed separately before the turret is removed.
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
		Action_ReleaseCrystals();
		FPStage.CreateStageObject(Explosion.classID,position.x,position.y);
		Destroy(gunSprite.gameObject);
		FPStage.DestroyStageObject(this);
		FPAudio.PlaySfx(sfxExplode);
	}
	ShaderUpdate();
}

void Action_ReleaseCrystals()
{
	// Angles 55, 90 and 125 give three crystals at speed 5 fanning upward, with velocities about
	// (2.87, 4.10), (0, 5) and (-2.87, 4.10).
	for(float ang = 55; ang <= 125; ang+=35)
	{
		ItemCrystal crystal = (ItemCrystal) FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
		crystal.state = crystal.State_Released;
		crystal.velocity.x = Mathf.Cos(ang*Mathf.Deg2Rad)*5;
		crystal.velocity.y = Mathf.Sin(ang*Mathf.Deg2Rad)*5;
	}
}

void Action_Debris(int sprite)
{
	Debris debris = (Debris) FPStage.CreateStageObject(Debris.classID, position.x, position.y);
	// Screen shake is raised to at least 10 and never lowered.
	FPCamera.stageCamera.targetPlayer.screenShake=Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake,10);
	// The index picks a centre from -6 to +6 for four sprites, plus random noise of up to 8 either
	// way. The vertical launch is reduced by 0.75 of the horizontal speed's size.
	debris.velocity.x = Random.Range(-8f, 8f) -8+(sprite+0.5f)*(16f/debrisSprites.Length);
	debris.velocity.y = Random.Range(8f, 20f) -Mathf.Abs(debris.velocity.x)*0.75f;
	debris.gravityStrength = -0.7f;
	debris.debrisSprite = debrisSprites[sprite];
	debris.playSound = true;
}

}
