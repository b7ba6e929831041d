/*
 * Ground turret enemy that alternates between idling and firing a volley of projectiles to one
 * side, and turns around before each volley. Update counts down invincibility and, once the stage
 * has registered its objects, calls whichever State_ method the state delegate holds. Every state
 * polls DamageCheck through InteractWithObjects, which can switch the delegate to the frozen or
 * death state, and then calls ShaderUpdate to run the hit flash. shootTimer is shared by the idle
 * and shooting states and is reset to 0 whenever the cannon switches between them.
 */
using System;
using UnityEngine;

public class TowerCannon : FPBase360Enemy
{
	public static int classID;
	[HideInInspector] public Animator animator;

	[Header("TowerCannon Settings")]
	public RuntimeAnimatorController projectileAnimator;
	/// <summary>
	/// The sign comes from the facing in State_Shooting, so this is a magnitude. A negative value
	/// would send shots behind the cannon.
	/// </summary>
	public float shotVelocityX = 7;
	public float shotVelocityY;
	/// <summary>
	/// Shots per volley. With 0, State_Shooting returns to idle on its first frame without firing.
	/// </summary>
	public int shotsToFire;
	/// <summary>
	/// Counter shared by both states and advanced by FPStage.deltaTime. Because it is public, its
	/// inspector value sets how soon the first volley starts.
	/// </summary>
	public float shootTimer;

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Remaining hit-flash time. A weak hit or a kill sets it to 2, and ShaderUpdate counts it
	/// down.
	/// </summary>
	private float flashTime;
	private bool flashing;
	private Renderer render;

	/// <summary>
	/// Shots fired in the current volley, compared with shotsToFire.
	/// </summary>
	private int shotsFired = 0;

	/// <summary>
	/// Draws the weakpoint hitbox in red and the block hitbox in green as outlines, offset from the
	/// transform position, in the order top, bottom, left and right edge.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Vector3 tp;
		tp.z = 0;

		Vector3 bp;
		bp.z = 0;

		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);

			tp.x = transform.position.x + hbWeakpoint.left;
			bp.x = transform.position.x + hbWeakpoint.right;
			tp.y = transform.position.y + hbWeakpoint.top;
			bp.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(tp, bp);
			tp.x = transform.position.x + hbWeakpoint.left;
			bp.x = transform.position.x + hbWeakpoint.right;
			tp.y = transform.position.y + hbWeakpoint.bottom;
			bp.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(tp, bp);
			tp.x = transform.position.x + hbWeakpoint.left;
			bp.x = transform.position.x + hbWeakpoint.left;
			tp.y = transform.position.y + hbWeakpoint.top;
			bp.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(tp, bp);
			tp.x = transform.position.x + hbWeakpoint.right;
			bp.x = transform.position.x + hbWeakpoint.right;
			tp.y = transform.position.y + hbWeakpoint.top;
			bp.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(tp, bp);
		}

		if (hbBlock.visible)
		{
			Gizmos.color = new Color(0, 0.75f, 0, 1);

			tp.x = transform.position.x + hbBlock.left;
			bp.x = transform.position.x + hbBlock.right;
			tp.y = transform.position.y + hbBlock.top;
			bp.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(tp, bp);
			tp.x = transform.position.x + hbBlock.left;
			bp.x = transform.position.x + hbBlock.right;
			tp.y = transform.position.y + hbBlock.bottom;
			bp.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(tp, bp);
			tp.x = transform.position.x + hbBlock.left;
			bp.x = transform.position.x + hbBlock.left;
			tp.y = transform.position.y + hbBlock.top;
			bp.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(tp, bp);
			tp.x = transform.position.x + hbBlock.right;
			bp.x = transform.position.x + hbBlock.right;
			tp.y = transform.position.y + hbBlock.top;
			bp.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(tp, bp);
		}
	}

	/// <summary>
	/// The animator starts on the "Left" clip only when the enemy is placed facing left. The state
	/// is set before base.Start runs, and classID and objectID both take the id returned by
	/// registration.
	/// </summary>
	void Start()
	{
		state = State_Default;

		animator = GetComponent<Animator>();
		if (direction == FPDirection.FACING_LEFT)
		{
			animator.Play("Left");
		}

		render = GetComponentInParent<Renderer>();

		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}

	void Update()
	{
		if (invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}

		if (FPStage.objectsRegistered)
		{
			if (state != null)
			{
				state();
			}
		}
	}

	/// <summary>
	/// Maps the DamageCheck result to a reaction. A weak hit starts a 2-unit flash, and result 3
	/// only plays the block sound. A kill starts the flash and the death state and makes the enemy
	/// always active. A freeze leaves 1 health and stops the animator. Any other result changes
	/// nothing.
	/// </summary>
	private void InteractWithObjects()
	{
		int dmg = DamageCheck();
		switch (dmg)
		{
			case FPHitResult.HIT_WEAK:
				flashTime = 2;
				break;
			case 3:
				FPAudio.PlaySfx(sfxBlock);
				break;
			case FPHitResult.KILL:
				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				state = State_Death;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				break;
			case FPHitResult.FREEZE:
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;
		}
	}

	/// <summary>
	/// Switches the renderer to FPResources.material[1] while flashTime is positive and back to
	/// material[0] once it runs out. The flashing flag limits each switch to a single assignment.
	/// </summary>
	private void ShaderUpdate()
	{
		if (this != null)
		{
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

	private void State_Default()
	{
		shootTimer += FPStage.deltaTime;

		// With a deltaTime of 1 and a start of 0, the cannon idles until the timer reaches 51.
		if (shootTimer > 50)
		{
			shootTimer = 0;
			shotsFired = 0;
			// XOR toggles the FACING_RIGHT bit of the facing. The turn clip is chosen by the new
			// facing, so facing left afterwards plays "Right_Turn".
			direction ^= FPDirection.FACING_RIGHT;
			if (direction == FPDirection.FACING_LEFT)
			{
				animator.Play("Right_Turn");
			}
			else
			{
				animator.Play("Left_Turn");
			}
			state = State_Shooting;
		}
		else if (direction == FPDirection.FACING_LEFT)
		{
			animator.Play("Left");
		}
		else
		{
			animator.Play("Right");
		}

		InteractWithObjects();
		ShaderUpdate();

		// Gravity
		if (!onGround)
		{
			// While airborne, downward speed grows by 0.375 per unit of deltaTime and the position
			// integrates it. On the ground the vertical speed is cleared so it does not build up.
			velocity.y -= 0.375f * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		else
		{
			velocity.y = 0;
		}

		// groundVel is forced to 0 every frame before Process360Movement runs.
		groundVel = 0;
		Process360Movement();
	}

	private void State_Shooting()
	{
		shootTimer += FPStage.deltaTime;

		if (shotsFired < shotsToFire)
		{

			// Fires once the volley is 15 units old, then whenever the timer is in the first unit
			// of each 6-unit window, which with a deltaTime of 1 is at 18, 24, 30 and so on. With
			// a smaller deltaTime several frames can fall in one window, and each of them fires.
			if (shootTimer > 15 && Mathf.Repeat(shootTimer, 6) < 1)
			{
				// The shot spawns 16 above the cannon's origin and is then shifted 40 toward the
				// facing. Its animator controller is replaced with projectileAnimator.
				var obj = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y + 16);

				obj.animatorController = projectileAnimator;
				obj.animator = obj.GetComponent<Animator>();
				obj.animator.runtimeAnimatorController = obj.animatorController;

				obj.direction = direction;
				obj.angle = 0;
				obj.velocity.y = shotVelocityY;
				obj.explodeType = FPExplodeType.WHITEBURST;
				obj.sfxExplode = sfxProjectileHit;
				obj.parentObject = this;
				obj.faction = faction;

				if (direction == FPDirection.FACING_LEFT)
				{
					obj.position.x -= 40;
					obj.velocity.x = -shotVelocityX;
				}
				else
				{
					obj.position.x += 40;
					obj.velocity.x = shotVelocityX;
				}

				FPAudio.PlaySfx(sfxShoot);

				shotsFired++;
			}
		}
		else
		{
			// Once shotsToFire shots are out, both counters reset and the cannon returns to idle
			// with its new facing.
			shootTimer = 0;
			shotsFired = 0;
			state = State_Default;
		}

		InteractWithObjects();
		ShaderUpdate();

		// Gravity
		if (!onGround)
		{
			velocity.y -= 0.375f * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		else
		{
			velocity.y = 0;
		}

		groundVel = 0;
		Process360Movement();
	}

	/// <summary>
	/// The ice block sprites are created only on the first frozen frame with freezeTimer above 0,
	/// and the frozen flag stops them being made again. Both are stretched to 1.25 times their
	/// height.
	/// </summary>
	private void State_Frozen()
	{
		if (!frozen && freezeTimer > 0)
		{
			iceBlockBack = Instantiate<FPChildSprite>(FPResources.childSprite[1]);
			iceBlockBack.parentObject = this;
			iceBlockBack.transform.localScale = new Vector3(1, 1.25f, 1);
			iceBlock = Instantiate<FPChildSprite>(FPResources.childSprite[0]);
			iceBlock.parentObject = this;
			iceBlock.transform.localScale = new Vector3(1, 1.25f, 1);
			frozen = true;
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Death()
	{
		// Fisher–Yates shuffle: the debris slots get the sprites in random order while the array
		// keeps the same members.
		for (int i = 0; i < debrisSprites.Length; i++)
		{
			Sprite d = debrisSprites[i];
			int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
			debrisSprites[i] = debrisSprites[randomIndex];
			debrisSprites[randomIndex] = d;
		}

		for (int i = 0; i < debrisSprites.Length; i++)
		{
			// One debris piece per sprite. The index also sets that piece's spread direction in
			// Action_Debris.
			Action_Debris(i);
		}

		Action_ReleaseCrystals();
		FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
		FPStage.DestroyStageObject(this);
		FPAudio.PlaySfx(sfxExplode);
		ShaderUpdate();
	}

	private void Action_ReleaseCrystals()
	{
		ItemCrystal crystal;
		// The loop runs at 55, 90 and 125 degrees, so three crystals fan out upward at speed 5. At
		// 55 degrees the velocity is about (2.87, 4.10).
		for (float i = 55; i <= 125; i += 35)
		{
			crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos(Mathf.Deg2Rad * i) * 5f;
			crystal.velocity.y = Mathf.Sin(Mathf.Deg2Rad * i) * 5f;
		}
	}

	private void Action_Debris(int sprite)
	{
		var debrisTemp = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Pieces spread evenly from left to right by index. With 4 sprites the centres are -6, -2,
		// 2 and 6, each varied by up to 8. Upward speed is 8 to 20 minus 0.75 of the horizontal
		// speed, so a piece moving sideways at 6 rises at 3.5 to 15.5.
		debrisTemp.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite + 0.5f) * (16f / debrisSprites.Length);
		debrisTemp.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debrisTemp.velocity.x) * 0.75f;
		debrisTemp.gravityStrength = -0.7f;
		debrisTemp.debrisSprite = debrisSprites[sprite];
		debrisTemp.playSound = true;
	}
}
