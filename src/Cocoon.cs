/*
 * Runs a hanging enemy that swings as a pendulum from its spawn point at the end of a chain of
 * CocoonSegment objects, drops bombs, and hurts players who touch its attack box. Start records
 * the pivot, and the first State_Default frame creates one segment per slot. State_Default and
 * State_Shooting take turns on shootTimer, and both run SwingUpdate, InteractWithObjects and
 * ShaderUpdate each frame. Death comes either from damage or from SwingUpdate finding every
 * segment dead. Death sets releaseChildObjects, which the segments poll to detach, and the cocoon
 * then falls until it meets terrain and bursts into debris, crystals and an explosion.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Cocoon : FPBaseEnemy
{
	public static int classID;

	[HideInInspector]
	public float startX;

	[HideInInspector]
	public float startY;

	private float offsetX;

	private float offsetY;

	private float flashTime;

	private bool flashing;

	[HideInInspector]
	public bool shootFlag;

	private bool hasShot;

	private bool createChildObjects;

	[HideInInspector]
	public bool releaseChildObjects;

	[HideInInspector]
	public Animator animator;

	[Header("Cocoon Settings")]
	public int segments;

	public float swingOffset;

	public float swingIntensity;

	public float swingSpeed;

	public FPHitBox hbAttack;

	public CocoonSegment pfSegment;

	private CocoonSegment[] segmentRef;

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;

	public AudioClip sfxKO;

	public AudioClip sfxExplode;

	/// <summary>
	/// Starting at 50 rather than 0 means the first shooting phase begins after just over 10 ticks
	/// of State_Default instead of 60.
	/// </summary>
	float shootTimer = 50;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Outlines the weakpoint and attack hitboxes in the editor. Each edge is built from the box's
	/// left, right, top and bottom offsets added to the transform position.
	/// </summary>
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
		if (hbAttack.visible)
		{
			Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
			start.x = base.transform.position.x + hbAttack.left;
			end.x = base.transform.position.x + hbAttack.right;
			start.y = base.transform.position.y + hbAttack.top;
			end.y = base.transform.position.y + hbAttack.top;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbAttack.left;
			end.x = base.transform.position.x + hbAttack.right;
			start.y = base.transform.position.y + hbAttack.bottom;
			end.y = base.transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbAttack.left;
			end.x = base.transform.position.x + hbAttack.left;
			start.y = base.transform.position.y + hbAttack.top;
			end.y = base.transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbAttack.right;
			end.x = base.transform.position.x + hbAttack.right;
			start.y = base.transform.position.y + hbAttack.top;
			end.y = base.transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
		}
	}

	private void Start()
	{
		// The pivot is captured once, here. Both SwingUpdate and every segment's CheckParent swing
		// around it, so moving the object after Start does not move the chain.
		startX = base.transform.position.x;
		startY = base.transform.position.y;
		state = State_Default;
		// The slots start empty and are filled by the first State_Default frame.
		segmentRef = new CocoonSegment[segments];
		animator = GetComponent<Animator>();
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
		if (state != null)
		{
			state();
		}
	}

	private void InteractWithObjects()
	{
		FPBaseObject baseObj = null;
		FPPlayer player;
		// Every overlapping player who is not invincible gets 0.5 added to healthDamage on each
		// call, which means once per frame with no cooldown of its own.
		while (FPStage.ForEach(FPPlayer.classID, ref baseObj))
		{
			player = (FPPlayer)baseObj;
			if (FPCollision.CheckOOBB(this, hbAttack, baseObj, player.hbTouch) && player.invincibilityTime <= 0f)
			{
				player.healthDamage += 0.5f;
			}
		}
		switch (DamageCheck())
		{
		case FPHitResult.HIT_WEAK:
			flashTime = 2f;
			break;
		// releaseChildObjects is the signal the segments poll to detach and fall. ALWAYS_ACTIVE
		// keeps the death fall running even off screen.
		case FPHitResult.KILL:
			flashTime = 2f;
			FPAudio.PlaySfx(sfxKO);
			animator.Play("Destroyed");
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			releaseChildObjects = true;
			invincibility = 20f;
			break;
		// Freezing leaves 1 health and pauses the animator. State_Frozen does not call
		// SwingUpdate, so the cocoon hangs still where it froze.
		case FPHitResult.FREEZE:
			health = 1f;
			state = State_Frozen;
			animator.speed = 0f;
			break;
		}
	}

	/// <summary>
	/// Swaps to material 1 while flashTime counts down and back to material 0 afterwards. The
	/// flashing flag limits this to one material assignment per change.
	/// </summary>
	private void ShaderUpdate()
	{
		if (this != null)
		{
			if (flashTime > 0f)
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing)
				{
					GetComponentInParent<Renderer>().material = FPResources.material[1];
					flashing = true;
				}
			}
			else if (flashing)
			{
				GetComponentInParent<Renderer>().material = FPResources.material[0];
				flashing = false;
			}
		}
	}

	private void SwingUpdate()
	{
		// The swing angle in degrees is sin(swingOffset − segments·15) · swingIntensity, on a
		// radius of segments·28 below the pivot. For example, with segments 3, intensity 30 and
		// swingOffset 135, the sine term is sin 90 = 1 and the angle is 30°, so offsetX = sin30·84
		// = 42 and offsetY = −cos30·84 ≈ −72.7.
		offsetX = Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad * (swingOffset - segments * 15)) * Mathf.Deg2Rad * swingIntensity) * segments * 28;
		offsetY = 0 - Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad * (swingOffset - segments * 15)) * Mathf.Deg2Rad * swingIntensity) * segments * 28;
		position.x = startX + offsetX;
		position.y = startY + offsetY;
		// The phase advances by swingSpeed on every call, not scaled by deltaTime, and wraps at
		// 360.
		swingOffset = (swingOffset + swingSpeed) % 360;
		// The cocoon dies here without a hit once no segment is left alive. Unlike a kill in
		// InteractWithObjects, this path sets no invincibility.
		if (!SegmentCheck())
		{
			health = 0f;
			FPAudio.PlaySfx(sfxKO);
			animator.Play("Destroyed");
			state = State_Death;
			releaseChildObjects = true;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
		}
	}

	/// <summary>
	/// Returns true at the first empty slot or the first segment with health above 0. It returns
	/// false only when every slot is filled and all segments are dead, and with segments set to 0
	/// the result is always false.
	/// </summary>
	private bool SegmentCheck()
	{
		for (int i = 0; i < segments; i++)
		{
			if (segmentRef[i] == null)
			{
				return true;
			}
			if (segmentRef[i].health > 0f)
			{
				return true;
			}
		}
		return false;
	}

	private void State_Default()
	{
		shootTimer += FPStage.deltaTime;

		// The timer goes from 50 (first time) or 0 up to 60 here, then shooting lasts until the
		// timer passes 45, after which it returns here at 0.
		if(shootTimer > 60)
		{
			shootTimer = 0;
			hasShot = false;
			animator.Play("Shooting");
			state = State_Shooting;
		}

		// Any empty slot gets a fresh segment. The parent and index are set right after
		// Instantiate, so the segment already has them when its own Start and first CheckParent
		// run.
		for (int i = 0; i < segments; i++)
		{
			if(segmentRef[i] == null)
			{
				segmentRef[i] = Instantiate(pfSegment);
				segmentRef[i].parentObject = this;
				segmentRef[i].segmentID = i;
			}
		}
		SwingUpdate();
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Shooting()
	{
        shootTimer += FPStage.deltaTime;

        // hasShot latches after the first bomb, so one shooting phase drops at most one bomb
        // however long shootFlag stays true.
        if (shootFlag && !hasShot)
		{
			StingerBomb bomb = (StingerBomb)FPStage.CreateStageObject(StingerBomb.classID, position.x, position.y - 16f);
			bomb.velocity.y = -12;
			FPAudio.PlaySfx(sfxShoot);
			hasShot = true;
		}

		if (shootTimer > 45)
		{
			shootTimer = 0;
			state = State_Default;
            hasShot = false;
        }

		SwingUpdate();
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Frozen()
	{
		if (!frozen && freezeTimer > 0f)
		{
			iceBlockBack = Instantiate(FPResources.childSprite[1]);
			iceBlockBack.parentObject = this;
			iceBlockBack.transform.localScale = new Vector3(1f, 1.25f, 1f);
			iceBlockBack.yOffset = -12f;
			iceBlock = Instantiate(FPResources.childSprite[0]);
			iceBlock.parentObject = this;
			iceBlock.transform.localScale = new Vector3(1f, 1.25f, 1f);
			iceBlock.yOffset = -12f;
			frozen = true;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Death()
	{
		// Falls under a constant pull of 0.3 per tick and spins by deathSpinSpeed each frame.
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;
		switch (DamageCheck())
		{
		case FPHitResult.KILL:
			flashTime = 2f;
			FPAudio.PlaySfx(sfxKO);
			break;
		case FPHitResult.FREEZE:
			health = 1f;
			state = State_Frozen;
			animator.speed = 0f;
			break;
		}
		if (FPCollision.CheckTerrainCircle(this, 24f))
		{
			// Shuffles the debris sprites in place by swapping each index with a random index at
			// or after it, so the sprites fly in a random order on each death.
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
		ShaderUpdate();
	}

	private void Action_ReleaseCrystals()
	{
		// Makes three crystals at 55°, 90° and 125°, each at speed 5. For example, 55° gives
		// velocity (2.87, 4.10).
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
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
		// The horizontal base fans out by index across −8 to +8. With 4 sprites the step is 4, so
		// sprite 0 gets −6 and sprite 3 gets +6, plus a random ±8. Wider horizontal throws lose
		// 0.75 of their speed from the upward speed.
		debris.velocity.x = Random.Range(-8f, 8f) - 8f + (sprite + 0.5f) * (16f / debrisSprites.Length);
		debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
	}
}
