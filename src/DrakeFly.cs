/*
 * Runs a flying enemy that patrols side to side within flyRange of its spawn point and bobs by
 * flyHeight, trailed by a chain of body sprites. Start instantiates and offsets the body pieces.
 * Each State_Default frame moves the head, runs a cycle of projectile bursts then dust puffs on
 * shootTimer, bobs the head and the body in a trailing wave through Action_UpdateSegments, and
 * checks damage. Turning around through Action_FlipDirection delays shooting and slides the body
 * to the other side. Death detaches the body pieces, and the head then falls until it meets
 * terrain or passes y 100.
 */
using UnityEngine;

public class DrakeFly : FPBaseEnemy
{
	public static int classID;

	private float flashTime;

	private bool flashing;
    
	[Header("DrakeFly Settings")]
	public float flySpeed;

	public float flyHeight;

	public float flyRange;

	public FPChildSprite[] body;

	public float bodySpacing;

	public Sprite tailSprite;

	private Vector2 start;

	private float hoverStep;

	private float[] targetXOffset;

	[Header("Projectile Settings")]
	public RuntimeAnimatorController projectileAnimator;

	public float shotVelocityX;

	public float shotVelocityY;

	[HideInInspector]
	public Animator animator;

	private Renderer render;

	[Header("Sfx Settings")]
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	/// <summary>
	/// Starting at 70 puts the first frames in the dust phase, so the first burst of shots follows
	/// only after the cycle wraps to 0.
	/// </summary>
	float shootTimer = 70;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	private void OnDrawGizmosSelected()
	{
		Vector3 start;
		start.z = 0f;
		Vector3 end;
		end.z = 0f;
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
			start.x = base.transform.position.x + hbWeakpoint.left;
			end.x = base.transform.position.x + hbWeakpoint.right;
			start.y = base.transform.position.y + hbWeakpoint.top;
			end.y = base.transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbWeakpoint.left;
			end.x = base.transform.position.x + hbWeakpoint.right;
			start.y = base.transform.position.y + hbWeakpoint.bottom;
			end.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbWeakpoint.left;
			end.x = base.transform.position.x + hbWeakpoint.left;
			start.y = base.transform.position.y + hbWeakpoint.top;
			end.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbWeakpoint.right;
			end.x = base.transform.position.x + hbWeakpoint.right;
			start.y = base.transform.position.y + hbWeakpoint.top;
			end.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
		}
		// Draws the patrol box, 2·flyRange wide and 2·flyHeight tall, around the current transform
		// position.
		Gizmos.color = new Color(1f, 1f, 1f, 1f);
		Vector3 rangeCenter;
		rangeCenter.z = 0f;
		Vector3 size;
		size.z = 1f;
		size.y = flyHeight * 2f;
		size.x = flyRange * 2f;
		rangeCenter.y = base.transform.position.y;
		rangeCenter.x = base.transform.position.x;
		Gizmos.DrawWireCube(rangeCenter, size);
	}

	/// <summary>
	/// Previews where Start will place each body piece, (i+1)·bodySpacing behind the head on the
	/// side opposite its facing.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.5f, 0.8f, 0.5f, 1f);
		for (int i = 0; i < body.Length; i++)
		{
			Vector3 center;
			if (direction == FPDirection.FACING_RIGHT)
			{
				center.x = base.transform.position.x - (i + 1) * bodySpacing;
			}
			else
			{
				center.x = base.transform.position.x + (i + 1) * bodySpacing;
			}
			center.y = base.transform.position.y;
			center.z = base.transform.position.z;
			Gizmos.DrawWireSphere(center, 16f);
		}
	}

	private void Start()
	{
		targetXOffset = new float[body.Length];
		for (int i = 0; i < body.Length; i++)
		{
			// Replaces each prefab entry with its live instance, so from here on the body array
			// holds the spawned pieces.
			body[i] = Instantiate(body[i]);
			body[i].parentObject = this;
			// Pieces trail behind the head. For example, with a spacing of 20 facing right, the
			// offsets are −20, −40 and −60, and targetXOffset keeps the same values as the resting
			// positions Action_UpdateSegments slides toward.
			body[i].xOffset = (i + 1) * bodySpacing;
			targetXOffset[i] = (i + 1) * bodySpacing;
			if (direction == FPDirection.FACING_RIGHT)
			{
				body[i].xOffset *= -1f;
				targetXOffset[i] *= -1f;
			}
			// Each later piece gets a depth 0.01 greater than the one before, and the last piece
			// shows the tail sprite.
			body[i].zOffset = (float)i * 0.01f + 0.01f;
			if (i == body.Length - 1)
			{
				body[i].GetComponent<SpriteRenderer>().sprite = tailSprite;
			}
		}
		start.x = base.transform.position.x;
		start.y = base.transform.position.y;
		state = State_Default;
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, FPCollider.COL_TYPE.BOX);
		objectID = classID;
	}

	private void Update()
	{
		if (invincibility > 0f)
		{
			invincibility -= FPStage.deltaTime;
		}
		// States run only after FPStage.objectsRegistered is true, since the states create stage
		// objects by classID.
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
		// Mirrors the sprite horizontally when facing left.
		if (direction == FPDirection.FACING_LEFT)
		{
			transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	private void InteractWithObjects()
	{
		switch (DamageCheck())
		{
		case FPHitResult.HIT_WEAK:
			flashTime = 2f;
			break;
		case FPHitResult.KILL:
			flashTime = 2f;
			// On a kill, each body piece is set loose with half the head's velocity plus up to ±2
			// of random speed. The head also gets an extra −3 of vertical speed.
			for (int i = 0; i < body.Length; i++)
			{
				body[i].detachFromParent = true;
				body[i].parentObject = null;
				body[i].velocity.x = velocity.x * 0.5f + Random.Range(-2f, 2f);
				body[i].velocity.y = velocity.y * 0.5f + Random.Range(-2f, 2f);
			}
			velocity.y -= 3f;
			FPAudio.PlaySfx(sfxKO);
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			break;
		case FPHitResult.FREEZE:
			health = 1f;
			state = State_Frozen;
			animator.speed = 0f;
			break;
		}
	}

	private void ShaderUpdate()
	{
		if (this != null)
		{
			if (flashTime > 0f && (bool)GetComponentInParent<Renderer>())
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing)
				{
					render.material = FPResources.material[1];
					flashing = true;
				}
			}
			else if (flashing && (bool)GetComponentInParent<Renderer>())
			{
				render.material = FPResources.material[0];
				flashing = false;
			}
		}
	}

	private void State_Default()
	{
		if (direction == FPDirection.FACING_LEFT)
		{
			position.x -= flySpeed * FPStage.deltaTime;
			if (position.x < start.x - flyRange)
			{
				direction = FPDirection.FACING_RIGHT;
				Action_FlipDirection();
			}
		}
		else
		{
			position.x += flySpeed * FPStage.deltaTime;
			if (position.x > start.x + flyRange)
			{
				direction = FPDirection.FACING_LEFT;
				Action_FlipDirection();
			}
		}
		// With deltaTime 1 counting from 0, shots fire at timer values 4, 8, … 40, which is 10
		// shots. Dust follows at 48, 56, 64, 72 and 80, and then the timer returns to 0.
		if (shootTimer < 40)
		{
			shootTimer += FPStage.deltaTime;
			// The shootTimer > 0 guard keeps the −20 delay set by Action_FlipDirection quiet,
			// because Mathf.Repeat maps negative values back into 0 to 4 and would otherwise fire
			// during the wait.
			if (shootTimer > 0 && Mathf.Repeat(shootTimer, 4) < 1f)
			{
				float shotOffsetX;
				if (direction == FPDirection.FACING_LEFT)
				{
					shotOffsetX = -20f;
				}
				else
				{
					shotOffsetX = 20f;
				}
				// Shots spawn 20 units ahead and 20 below the head. Horizontal speed is mirrored
				// when facing left, and each shot takes this enemy's faction.
				ProjectileBasic projectileBasic = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + shotOffsetX, position.y - 20f);
				projectileBasic.animatorController = projectileAnimator;
				projectileBasic.animator = projectileBasic.GetComponent<Animator>();
				projectileBasic.animator.runtimeAnimatorController = projectileBasic.animatorController;
				projectileBasic.direction = direction;
				projectileBasic.angle = 0f;
				projectileBasic.velocity.x = shotVelocityX;
				if (direction == FPDirection.FACING_LEFT)
				{
					projectileBasic.velocity.x *= -1f;
				}
				projectileBasic.velocity.y = shotVelocityY;
				projectileBasic.explodeType = FPExplodeType.NONE;
				projectileBasic.sfxExplode = null;
				projectileBasic.parentObject = this;
				projectileBasic.faction = faction;
			}
		}
		else if (shootTimer < 80)
		{
			shootTimer += FPStage.deltaTime;
			// The dust phase puffs every 8 timer units at 0.3 times the shot velocity.
			if (Mathf.Repeat(shootTimer, 8) < 1f)
			{
				float dustOffsetX;
				if (direction == FPDirection.FACING_LEFT)
				{
					dustOffsetX = -20f;
				}
				else
				{
					dustOffsetX = 20f;
				}
				Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x + dustOffsetX, position.y - 20f);
				dust.parentObject = null;
				dust.velocity.x = shotVelocityX * 0.3f;
				if (direction == FPDirection.FACING_LEFT)
				{
					dust.velocity.x *= -1f;
				}
				dust.velocity.y = shotVelocityY * 0.3f;
				dust.xOffset = 0f;
				dust.yOffset = 0f;
				dust.scale = new Vector3(1f, 1f, 1f);
			}
		}
        else
        {
			shootTimer = 0;
        }
		Action_UpdateSegments();
		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Builds the ice blocks once, guarded by the frozen flag, with both blocks raised 6 units.
	/// Patrol and shooting stop while frozen.
	/// </summary>
	private new void State_Frozen()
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

	private void State_Death()
	{
		// Vertical speed grows by 0.2 per tick after the −3 set at the kill, and the head spins by
		// deathSpinSpeed per frame.
		velocity.y += 0.2f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;
		if (FPCollision.CheckTerrainCircle(this, 24f))
		{
			// Shuffles the debris sprites in place by swapping each index with a random index at
			// or after it.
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
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}
		// Removes the head once it passes y 100, even if it has not met terrain.
		if (position.y > 100f)
		{
			FPStage.DestroyStageObject(this);
		}
		ShaderUpdate();
	}

	private void Action_UpdateSegments()
	{
		// The bob phase advances 4 degrees per tick and wraps at 360. The head's height is start.y
		// plus flyHeight times the sine of the negated phase.
		hoverStep += 4 * FPStage.deltaTime;
		if (hoverStep >= 360f)
		{
			hoverStep -= 360f;
		}
		position.y = start.y + Mathf.Sin(Mathf.Deg2Rad * -hoverStep) * flyHeight;
		// Adding heightOffset cancels the head's own bob. If the offset is applied to the head's
		// position, each piece ends at start.y plus its own sine, lagging 30° more per index,
		// which makes a wave run down the body.
		float heightOffset = start.y - position.y;
		for (int i = 0; i < body.Length; i++)
		{
			body[i].yOffset = heightOffset + Mathf.Sin(Mathf.Deg2Rad * (0f - hoverStep + (i + 1) * 30)) * flyHeight;
			// Pieces slide toward their target at flySpeed per tick and stop exactly on it, so
			// after a turn the body swings across gradually.
			if (body[i].xOffset > targetXOffset[i])
			{
				body[i].xOffset = Mathf.Max(body[i].xOffset - flySpeed * FPStage.deltaTime, targetXOffset[i]);
			}
			else if (body[i].xOffset < targetXOffset[i])
			{
				body[i].xOffset = Mathf.Min(body[i].xOffset + flySpeed * FPStage.deltaTime, targetXOffset[i]);
			}
			// Each piece faces by the side it is on rather than by the head's direction, so it
			// turns as it crosses the head.
			if (body[i].xOffset >= 0f)
			{
				body[i].transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			else
			{
				body[i].transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// Turning sets shootTimer to −20, a pause before the next shots, and mirrors every body target
	/// to the other side.
	/// </summary>
	private void Action_FlipDirection()
	{
		shootTimer = -20f;
		for (int i = 0; i < body.Length; i++)
		{
			targetXOffset[i] *= -1f;
		}
	}

	private void Action_ReleaseCrystals()
	{
		// Makes three crystals at 55°, 90° and 125°, each at speed 5.
		for (float releaseAngle = 55f; releaseAngle <= 125f; releaseAngle += 35f)
		{
			ItemCrystal itemCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			itemCrystal.state = itemCrystal.State_Released;
			itemCrystal.velocity.x = Mathf.Cos(releaseAngle * Mathf.Deg2Rad) * 5f;
			itemCrystal.velocity.y = Mathf.Sin(releaseAngle * Mathf.Deg2Rad) * 5f;
		}
	}

	private void Action_Debris(int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Fans debris across −8 to +8 by index, as in Cocoon. For example, with 4 sprites, index 1
		// gets a base of −2 plus a random ±8.
		debris.velocity.x = Random.Range(-8f, 8f) - 8f + (sprite + 0.5f) * (16f / debrisSprites.Length);
		debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
