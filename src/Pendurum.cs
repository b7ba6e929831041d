/*
 * Drives a floating enemy that drifts on a sine-wave patrol around its spawn point while swinging
 * a ball on a tether drawn by two line renderers, and hurts players the ball touches. Update calls
 * a state delegate each frame. State_Default moves the body, places the ball, eye, lines and
 * attack box, then checks damage and updates the hit-flash material. Damage results switch the
 * delegate to State_Frozen or State_Death, and the death fall ends on terrain contact with debris,
 * crystals and an explosion.
 */
using UnityEngine;

public class Pendurum : FPBaseEnemy
{

	/// <summary>
	/// Shared by all instances; each Start overwrites it with the ID FPStage returns on
	/// registration.
	/// </summary>
	public static int classID;

	[Header("Pendurum Settings")]
	public float patrolWidth;
	public float patrolHeight;
	/// <summary>
	/// Degrees added to the matching patrol phase per unit of FPStage.deltaTime.
	/// </summary>
	public float patrolSpeedX;
	public float patrolSpeedY;
	/// <summary>
	/// Current patrol phase angles in degrees, wrapped below 360; inspector values set where in the
	/// patrol the enemy begins.
	/// </summary>
	public float patrolOffsetX;
	public float patrolOffsetY;

	/// <summary>
	/// Hold prefab references until Start replaces them with clones parented to this enemy.
	/// </summary>
	public FPChildSprite childEye;
	public FPChildSprite childBall;
	/// <summary>
	/// Tether length from the pivot 30 units below the body, maximum swing angle in degrees, and
	/// rate at which genericTimer advances.
	/// </summary>
	public float ballDistance;
	public float ballAmplitude;
	public float ballSpeed;
	/// <summary>
	/// Swing phase in degrees, wrapped at 360; at 360 the sines built from it (the timer itself,
	/// ×35 and ×85) are all at whole cycles, so the wrap causes no jump.
	/// </summary>
	private float genericTimer;
	/// <summary>
	/// Set to 2 on a weak hit or kill; flashing records whether the flash material is on, so
	/// materials are swapped only on changes.
	/// </summary>
	private float flashTime;
	private bool flashing;

	private FPHitBox hbAttack;

	private Vector2 start;

	[Header("Pendurum Line Settings")]
	public LineRenderer lineBack;
	public LineRenderer lineFront;

	[Header("Sfx Settings")]
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	private Renderer render;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Editor-only outlines of the weakpoint and attack boxes when visible, plus a white box
	/// showing the patrol extents around the current transform position.
	/// </summary>
	private void OnDrawGizmosSelected ()
	{
		Vector3 start;
		start.z = 0;
		Vector3 end;
		end.z = 0;
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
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
		if (hbAttack.visible)
		{
			Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
			start.x = transform.position.x + hbAttack.left;
			end.x = transform.position.x + hbAttack.right;
			start.y = transform.position.y + hbAttack.top;
			end.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(start, end);
			start.x = transform.position.x + hbAttack.left;
			end.x = transform.position.x + hbAttack.right;
			start.y = transform.position.y + hbAttack.bottom;
			end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
			start.x = transform.position.x + hbAttack.left;
			end.x = transform.position.x + hbAttack.left;
			start.y = transform.position.y + hbAttack.top;
			end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
			start.x = transform.position.x + hbAttack.right;
			end.x = transform.position.x + hbAttack.right;
			start.y = transform.position.y + hbAttack.top;
			end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
		}
		Gizmos.color = new Color(1f, 1f, 1f, 1f);
		Vector3 center;
		center.z = 0;
		Vector3 size;
		size.z = 1;
		size.y = patrolHeight * 2f;
		size.x = patrolWidth * 2f;
		center.y = transform.position.y;
		center.x = transform.position.x;
		Gizmos.DrawWireCube(center, size);
	}

	/// <summary>
	/// Records the spawn point and clones the tether lines and child sprites; the fields then point
	/// at the clones, so each enemy owns its own copies.
	/// </summary>
	private void Start ()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;
		state = new FPObjectState(State_Default);
		lineBack = Instantiate(lineBack);
		lineBack.SetVertexCount(2);
		lineFront = Instantiate(lineFront);
		lineFront.SetVertexCount(2);
		childEye = Instantiate(childEye);
		childEye.parentObject = this;
		childBall = Instantiate(childBall);
		childBall.parentObject = this;
		render = GetComponentInParent<Renderer>();
		base.Start();
		// Registration runs after base.Start, and the ID is stored in both the static classID and
		// objectID.
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}

	private void Update ()
	{
		if (invincibility > 0f)
		{
			invincibility -= FPStage.deltaTime;
		}
		// The state delegate only runs once FPStage reports all objects registered; invincibility
		// counts down regardless.
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
		if (direction == FPDirection.FACING_RIGHT)
		{
			scale.x = -1f;
		}
		else
		{
			scale.x = 1f;
		}
	}

	private void InteractWithObjects ()
	{
		// DamageCheck returns 0 when nothing happened; other results pick a reaction below.
		int damageResult = DamageCheck();
		if (damageResult != 0)
		{
			if (damageResult == FPHitResult.HIT_WEAK)
			{
				flashTime = 2f;
			}
			else if (damageResult == FPHitResult.KILL)
			{
				// A kill removes both tether lines, frees the ball at half the body's velocity,
				// and leaves the corpse always active with 20 invincibility while State_Death
				// runs.
				flashTime = 2f;
				FPAudio.PlaySfx(sfxKO);
				if (lineBack.gameObject != null)
				{
					Destroy(lineBack.gameObject);
				}
				if (lineFront.gameObject != null)
				{
					Destroy(lineFront.gameObject);
				}
				if (childBall != null)
				{
					childBall.detachFromParent = true;
					childBall.parentObject = null;
					childBall.velocity.x = velocity.x * 0.5f;
					childBall.velocity.y = velocity.y * 0.5f;
				}
				state = State_Death;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20f;
			}
			else if (damageResult == FPHitResult.FREEZE)
			{
				health = 1f;
				state = State_Frozen;
			}
		}
	}

	private void ShaderUpdate ()
	{
		if (this != null)
		{
			// Flash material (index 1) is applied once while flashTime counts down; the default
			// material (index 0) is restored once when it runs out.
			if (flashTime > 0f && GetComponentInParent<Renderer>() != null)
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

	private void State_Default ()
	{
		genericTimer += ballSpeed * FPStage.deltaTime;
		// Patrol first, so the ball, lines and hitbox below use this frame's position.
		Levitate();
		if (childBall != null)
		{
			// The inner sine of genericTimer, scaled by ballAmplitude, gives the swing angle in
			// degrees; the ball sits ballDistance along it below the pivot. At angle 0, xOffset is
			// 0 and yOffset is -(ballDistance + 30).
			childBall.xOffset = Mathf.Sin(Mathf.Deg2Rad * Mathf.Sin(Mathf.Deg2Rad * genericTimer + 90f) * ballAmplitude) * ballDistance;
			childBall.yOffset = Mathf.Cos(Mathf.Deg2Rad * Mathf.Sin(Mathf.Deg2Rad * genericTimer + 90f) * ballAmplitude) * (0f - ballDistance) - 30f;
			// Both lines span pivot to ball; z of 2 and 1 orders back behind front, and end widths
			// wobble between 9 and 15 (back) and 3 and 7 (front).
			lineBack.SetPosition(0, transform.position + new Vector3(0f, -30f, 2f));
			lineBack.SetPosition(1, transform.position + new Vector3(childBall.xOffset, childBall.yOffset, 2f));
			lineBack.SetWidth(Mathf.Sin(Mathf.Deg2Rad * genericTimer * 35f) * 3f + 12f, Mathf.Sin(Mathf.Deg2Rad * genericTimer * 85f) * 3f + 12f);
			lineFront.SetPosition(0, transform.position + new Vector3(0f, -30f, 1f));
			lineFront.SetPosition(1, transform.position + new Vector3(childBall.xOffset, childBall.yOffset, 1f));
			lineFront.SetWidth(Mathf.Sin(Mathf.Deg2Rad * genericTimer * 35f) * 2f + 5f, Mathf.Sin(Mathf.Deg2Rad * genericTimer * 85f) * 2f + 5f);
			// Shifts the body by -15 + 0.5·ballDistance·(1 - cos angle): down 15 with the ball
			// hanging straight, less as it swings out. Levitate rewrites position.y first, so this
			// never accumulates.
			position.y += (0f - childBall.yOffset - ballDistance) * -0.5f;
			// A 24-by-24 attack box centred on the ball.
			hbAttack.left = childBall.xOffset - 12f;
			hbAttack.right = childBall.xOffset + 12f;
			hbAttack.bottom = childBall.yOffset - 12f;
			hbAttack.top = childBall.yOffset + 12f;
			hbAttack.enabled = true;
			hbAttack.visible = true;
			FPBaseObject other = null;
			FPPlayer player;
			float nearestDistance = 10000f;
			// The eye turns toward the player nearest on x, and any player whose touch box
			// overlaps the ball while not invincible takes 0.5 damage.
			while (FPStage.ForEach(FPPlayer.classID, ref other))
			{
				float distance = Mathf.Abs(other.position.x - position.x);
				if (distance < nearestDistance && childEye != null)
				{
					nearestDistance = distance;
					// The y difference is reversed and the sine negated again, so the flips cancel
					// and the eye moves up to 5 units toward the player.
					float eyeAngle = Mathf.Atan2(position.y - other.position.y, other.position.x - position.x);
					childEye.xOffset = Mathf.Cos(eyeAngle) * 5f;
					childEye.yOffset = Mathf.Sin(eyeAngle) * -5f;
				}
				player = (FPPlayer)other;
				if (FPCollision.CheckOOBB(this, hbAttack, other, player.hbTouch) && player.invincibilityTime <= 0f)
				{
					player.healthDamage += 0.5f;
					// Spark placed three quarters of the way from enemy to player, jittered up to
					// 20 on each axis.
					FPStage.CreateStageObject(HitSpark.classID, (player.position.x * 3f + position.x) * 0.25f + Random.Range(-20f, 20f), (player.position.y * 3f + position.y) * 0.25f + Random.Range(-20f, 20f));
				}
			}
		}
		else
		{
			hbAttack.enabled = false;
		}
		if (genericTimer >= 360f)
		{
			genericTimer -= 360f;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	private void Levitate ()
	{
		patrolOffsetX += FPStage.deltaTime * patrolSpeedX;
		if (patrolOffsetX >= 360f)
		{
			patrolOffsetX -= 360f;
		}
		position.x = start.x + Mathf.Sin(Mathf.Deg2Rad * patrolOffsetX) * patrolWidth;
		patrolOffsetY += FPStage.deltaTime * patrolSpeedY;
		if (patrolOffsetY >= 360f)
		{
			patrolOffsetY -= 360f;
		}
		position.y = start.y + Mathf.Sin(Mathf.Deg2Rad * patrolOffsetY) * patrolHeight;
	}

	/// <summary>
	/// The first frame frozen with freezeTimer running builds back and front ice sprites raised 6
	/// units; the frozen flag stops repeats.
	/// </summary>
	private void State_Frozen ()
	{
		if (!frozen && freezeTimer > 0f)
		{
			iceBlockBack = Instantiate(FPResources.childSprite[1]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6f;
			iceBlock = Instantiate(FPResources.childSprite[0]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6f;
			frozen = true;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Death ()
	{
		// Ballistic fall with gravity 0.3 per deltaTime, spinning by deathSpinSpeed each frame.
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;
		// Hits still register while falling: a kill replays the KO sound and clears frozen, a
		// freeze returns to State_Frozen.
		int damageResult = DamageCheck();
		if (damageResult != 0)
		{
			if (damageResult == FPHitResult.KILL)
			{
				flashTime = 2f;
				FPAudio.PlaySfx(sfxKO);
				frozen = false;
			}
			else if (damageResult == FPHitResult.FREEZE)
			{
				health = 1f;
				state = State_Frozen;
			}
		}
		if (FPCollision.CheckTerrainCircle(this, 24f))
		{
			// Fisher–Yates shuffle, so the spread directions get sprites in random order.
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Sprite sprite = debrisSprites[i];
				int swapIndex = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[swapIndex];
				debrisSprites[swapIndex] = sprite;
			}
			for (int j = 0; j < debrisSprites.Length; j++)
			{
				Action_Debris(j);
			}
			Action_ReleaseCrystals();
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			Destroy(childEye.gameObject);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}
		ShaderUpdate();
	}

	private void Action_ReleaseCrystals ()
	{
		// Three crystals at 55, 90 and 125 degrees, speed 5; the first starts at about (2.87,
		// 4.10).
		for (float launchAngle = 55f; launchAngle <= 125f; launchAngle += 35f)
		{
			ItemCrystal itemCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			itemCrystal.state = itemCrystal.State_Released;
			itemCrystal.velocity.x = Mathf.Cos(launchAngle * Mathf.Deg2Rad) * 5f;
			itemCrystal.velocity.y = Mathf.Sin(launchAngle * Mathf.Deg2Rad) * 5f;
		}
	}

	private void Action_Debris (int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Raises the camera target's screen shake to at least 10 without lowering a larger value.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
		// Index i is centred on -8 + (i + 0.5)·16/n, giving -6, -2, 2, 6 for four sprites, plus up
		// to ±8; faster sideways pieces rise less, by 0.75 per unit of |vx|.
		debris.velocity.x = Random.Range(-8f, 8f) - 8f + ((float)sprite + 0.5f) * (16f / (float)debrisSprites.Length);
		debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
