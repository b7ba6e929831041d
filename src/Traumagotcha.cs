/*
 * Flying enemy that patrols back and forth over its start point, circles a set of orb sprites
 * around itself and periodically sweeps laser beams across the nearest player. State_Default moves
 * it, places the orbs and picks the player with the smallest horizontal distance. Once shootTimer
 * passes 100 with a player chosen, it stores the orb offsets in start and switches to
 * State_Shooting. State_Shooting runs a timed sequence on the same timer and on the snapRatio
 * blend, then eases the orbs back and returns to patrol. InteractWithObjects polls for damage and
 * can move the enemy to the frozen or falling death state.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class Traumagotcha : FPBaseEnemy
{
	public static int classID;
	[HideInInspector] public Animator animator;

	[Header("Traumagotcha Settings")]
	public float patrolWidth;
	/// <summary>
	/// Amplitude of the vertical sine bob around startPos.y.
	/// </summary>
	public float patrolHeight;
	/// <summary>
	/// State_Shooting uses two orbs per targetCoordinates entry, at indices 2i and 2i+1, so this
	/// array needs at least twice as many entries as targetCoordinates.
	/// </summary>
	public FPChildSprite[] childOrb;
	/// <summary>
	/// One laser per targetCoordinates entry. The lasers stay hidden until an attack.
	/// </summary>
	public FPChildSprite[] childLaser;
	public FPHitBox[] hbLaser;
	/// <summary>
	/// Offsets from the player's position where each beam is aimed. Scaled by -0.2, they also give
	/// each beam's sweep velocity.
	/// </summary>
	public Vector2[] targetCoordinates;
	public Sprite orbSpriteOff;
	public Sprite orbSpriteOn;
	/// <summary>
	/// start holds the orb offsets when an attack begins and end holds the offsets the orbs
	/// reached, so the return blend can run between the two.
	/// </summary>
	private Vector2[] start;
	private Vector2[] end;
	private Vector2[] targetVelocity;

	/// <summary>
	/// Blend factor from 0 to 1 between the orbs' starting offsets and their attack positions. It
	/// moves 0.05 per unit of deltaTime, so a full blend takes 20 units.
	/// </summary>
	private float snapRatio;

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxLaserSet;
	public AudioClip sfxLaserGo;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	private float flashTime;
	private bool flashing;
	private Renderer render;

	private FPPlayer targetPlayer;

	/// <summary>
	/// Starting at 50 brings the first attack after about 50 units of patrol instead of 100. The
	/// same timer also drives the orbs' rotation angle.
	/// </summary>
	private float shootTimer = 50;
	/// <summary>
	/// Makes each laser sound play once per attack: the set sound plays while this is false, the go
	/// sound while it is true.
	/// </summary>
	private bool playSound;
	private Vector2 startPos;
	/// <summary>
	/// Bob phase in degrees, advanced 3 per unit of deltaTime and wrapped at 360, so one bob takes
	/// 120 units.
	/// </summary>
	private float patrolStep;

	/// <summary>
	/// Draws the weakpoint outline in red and a white box extending patrolWidth and patrolHeight
	/// each side, centred on the current transform position rather than on startPos.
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

		Gizmos.color = new Color(1, 1, 1, 1);

		Vector3 center;
		center.z = 0;

		Vector3 size;
		size.z = 1;
		size.y = patrolHeight * 2;
		size.x = patrolWidth * 2;
		center.y = transform.position.y;
		center.x = transform.position.x;
		Gizmos.DrawWireCube(center, size);
	}

	void Start()
	{
		state = State_Default;

		// The patrol centre is taken from the placed position before base.Start runs.
		startPos.x = transform.position.x;
		startPos.y = transform.position.y;

		for (int i = 0; i < childOrb.Length; i++)
		{
			// Each prefab entry is replaced by its own instance parented to this enemy. The lasers
			// also cache their SpriteRenderer and start hidden.
			childOrb[i] = Instantiate<FPChildSprite>(childOrb[i]);
			childOrb[i].parentObject = this;
		}

		for (int i = 0; i < childLaser.Length; i++)
		{
			childLaser[i] = Instantiate<FPChildSprite>(childLaser[i]);
			childLaser[i].parentObject = this;
			childLaser[i].childSprite = childLaser[i].GetComponent<SpriteRenderer>();
			childLaser[i].childSprite.enabled = false;
		}

		animator = GetComponent<Animator>();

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

		// Facing is shown by mirroring scale.x after the state has run, so a direction change
		// appears in the same frame.
		if (direction == FPDirection.FACING_LEFT)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}
	}

	/// <summary>
	/// A weak hit starts a 2-unit flash. A kill destroys the lasers and detaches each orb with half
	/// the enemy's velocity plus up to 2 of random speed per axis, clearing its entry. The kill
	/// then starts the death state with 20 units of invincibility. A freeze hides laser sprites,
	/// leaves 1 health and stops the animator.
	/// </summary>
	private void InteractWithObjects()
	{
		int damage = DamageCheck();
		switch (damage)
		{
			case FPHitResult.HIT_WEAK:
				flashTime = 2;
				break;
			case FPHitResult.KILL:
				flashTime = 2;

				for (int i = 0; i < childLaser.Length; i++)
				{
					if (childLaser[i] != null)
					{
						Destroy(childLaser[i].gameObject);
					}
				}

				for (int i = 0; i < childOrb.Length; i++)
				{
					if (childOrb[i] != null)
					{
						childOrb[i].detachFromParent = true;
						childOrb[i].parentObject = null;
						childOrb[i].velocity.x = velocity.x * 0.5f + UnityEngine.Random.Range(-2, 2f);
						childOrb[i].velocity.y = velocity.y * 0.5f + UnityEngine.Random.Range(-2, 2f);
						childOrb[i] = null;
					}
				}

				FPAudio.PlaySfx(sfxKO);
				state = State_Death;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20;
				break;
			case FPHitResult.FREEZE:
				for (int i = 0; i < childLaser.Length; i++)
				{
					if (childOrb[i] != null)
					{
						childLaser[i].childSprite.enabled = false;
					}
				}
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;
		}
	}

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
		if (direction == FPDirection.FACING_LEFT)
		{
			velocity.x = -2;
		}
		else
		{
			velocity.x = 2;
		}

		// The turn only sets direction, and velocity follows on the next frame. The enemy can
		// therefore travel one frame past the edge.
		if (position.x < startPos.x - patrolWidth)
		{
			direction = FPDirection.FACING_RIGHT;
		}
		else if (position.x > startPos.x + patrolWidth)
		{
			direction = FPDirection.FACING_LEFT;
		}

		position.x += velocity.x * FPStage.deltaTime;
		// Vertical position is recomputed from startPos each frame rather than integrated, so the
		// bob does not drift.
		position.y = startPos.y + Mathf.Sin(Mathf.Deg2Rad * patrolStep) * patrolHeight;

		patrolStep += 3 * FPStage.deltaTime;
		if (patrolStep >= 360)
		{
			patrolStep -= 360;
		}

		for (int i = 0; i < childOrb.Length; i++)
		{
			// Orbs sit on ellipses that turn with shootTimer at -8 degrees per unit. i % 4 adds 30
			// degrees of phase and a larger radius per step, and i / 4 adds 180 degrees, so orb 5
			// has phase 210 and radii 30 across and 40 up. The centre shifts 16 toward +x when
			// facing left and toward -x otherwise.
			childOrb[i].xOffset = Mathf.Cos(Mathf.Deg2Rad * (shootTimer * -8 + (i % 4) * 30 + (i / 4) * 180)) * (24 + (i % 4) * 6);
			if (direction == FPDirection.FACING_LEFT)
			{
				childOrb[i].xOffset += 16;
			}
			else
			{
				childOrb[i].xOffset -= 16;
			}
			childOrb[i].yOffset = Mathf.Sin(Mathf.Deg2Rad * (shootTimer * -8 + (i % 4) * 30 + (i / 4) * 180)) * (32 + (i % 4) * 8);
		}

		shootTimer += FPStage.deltaTime;
		// An attack needs a player found on an earlier frame, because targetPlayer is chosen below
		// this check.
		if (shootTimer > 100 && targetPlayer != null)
		{
			shootTimer = 0;
			animator.Play("Shooting");

			// Stores the orb offsets in start and fixes each beam's sweep velocity at -0.2 times
			// its target offset. The enemy stays always active until the attack ends.
			start = new Vector2[childOrb.Length];
			for (int i = 0; i < start.Length; i++)
			{
				start[i].x = childOrb[i].xOffset;
				start[i].y = childOrb[i].yOffset;
			}

			targetVelocity = new Vector2[targetCoordinates.Length];
			for (int i = 0; i < targetVelocity.Length; i++)
			{
				targetVelocity[i].x = targetCoordinates[i].x * -0.2f;
				targetVelocity[i].y = targetCoordinates[i].y * -0.2f;
			}

			end = new Vector2[childOrb.Length];

			state = State_Shooting;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;

			FPAudio.PlaySfx(sfxShoot);
		}

		FPBaseObject p = null;
		float closestXDistance = 10000;
		// Picks the player with the smallest horizontal distance and ignores vertical distance.
		// Players 10000 or more away are never chosen, and if none is found the previous target is
		// kept.
		while (FPStage.ForEach(FPPlayer.classID, ref p))
		{
			FPPlayer player = (FPPlayer)p;
			float xDif = Mathf.Abs(p.position.x - position.x);
			if (xDif < closestXDistance)
			{
				closestXDistance = xDif;
				targetPlayer = player;
			}
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Shooting()
	{
		// The attack runs on shootTimer from 0: aiming below 70, charging from 70 to 100, sweeping
		// from 100 to 115, beams held until 140, then the orbs ease back.
		if (targetPlayer != null)
		{
			shootTimer += FPStage.deltaTime;

			if (shootTimer < 70)
			{
				for (int i = 0; i < targetCoordinates.Length; i++)
				{
					// Aim point relative to this enemy: the player's position plus this beam's
					// target offset, minus this enemy's position.
					Vector2 targPos = new Vector2(-position.x + targetPlayer.position.x + targetCoordinates[i].x, -position.y + targetPlayer.position.y + targetCoordinates[i].y);

					childLaser[i].xOffset = targPos.x;
					childLaser[i].yOffset = targPos.y;

					// A beam is shown only after the orbs have fully converged on it.
					if (snapRatio >= 1)
					{
						Animator a = childLaser[i].GetComponent<Animator>();
						a.Play("Laser");

						childLaser[i].childSprite.enabled = true;
					}

					// Each beam's pair of orbs blends from its starting offsets toward points 60
					// left and right of the aim point as snapRatio rises. end keeps the height
					// they reach for the next phase.
					childOrb[i * 2].xOffset = start[i * 2].x * (1 - snapRatio) + (targPos.x - 60) * snapRatio;
					childOrb[i * 2].yOffset = start[i * 2].y * (1 - snapRatio) + targPos.y * snapRatio;

					childOrb[i * 2 + 1].xOffset = start[i * 2 + 1].x * (1 - snapRatio) + (targPos.x + 60) * snapRatio;
					childOrb[i * 2 + 1].yOffset = start[i * 2 + 1].y * (1 - snapRatio) + targPos.y * snapRatio;

					end[i * 2].y = childOrb[i * 2].yOffset;
					end[i * 2 + 1].y = childOrb[i * 2 + 1].yOffset;
				}
				playSound = false;
			}
			else if (shootTimer >= 70 && shootTimer < 100)
			{
				if (playSound == false)
				{
					playSound = true;
					FPAudio.PlaySfx(sfxLaserSet);
				}

				for (int i = 0; i < targetCoordinates.Length; i++)
				{
					childLaser[i].childSprite.enabled = true;

					// The hitbox spans 60 to each side and 10 above and below the laser's offset.
					// It is set before this frame's jitter is applied.
					hbLaser[i].left = childLaser[i].xOffset - 60;
					hbLaser[i].right = childLaser[i].xOffset + 60;
					hbLaser[i].bottom = childLaser[i].yOffset - 10;
					hbLaser[i].top = childLaser[i].yOffset + 10;
					hbLaser[i].enabled = true;

					// The beam and its orbs shake between -3 and +3 around the recorded heights,
					// following shootTimer modulo 6.
					childLaser[i].yOffset = end[i * 2].y - 3 + (shootTimer % 6);

					childOrb[i * 2].yOffset = end[i * 2].y - 3 + (shootTimer % 6);
					childOrb[i * 2 + 1].yOffset = end[i * 2 + 1].y - 3 + (shootTimer % 6);

					childOrb[i * 2].childSprite.sprite = orbSpriteOn;
					childOrb[i * 2 + 1].childSprite.sprite = orbSpriteOn;

					Animator a = childLaser[i].GetComponent<Animator>();
					a.Play("Laser_Fire");
				}
			}
			else if (shootTimer >= 100 && shootTimer < 115)
			{
				if (playSound)
				{
					playSound = false;
					FPAudio.PlaySfx(sfxLaserGo);
				}

				for (int i = 0; i < targetCoordinates.Length; i++)
				{
					// Over the 15-unit sweep each beam moves by -3 times its target offset. An
					// offset of (100, 0) moves the beam from 100 right of the player to 200 left
					// of it. end follows the orbs so the return blend starts where they stopped.
					childLaser[i].xOffset += targetVelocity[i].x * FPStage.deltaTime;
					childLaser[i].yOffset += targetVelocity[i].y * FPStage.deltaTime;

					childOrb[i * 2].xOffset += targetVelocity[i].x * FPStage.deltaTime;
					childOrb[i * 2].yOffset += targetVelocity[i].y * FPStage.deltaTime;

					childOrb[i * 2 + 1].xOffset += targetVelocity[i].x * FPStage.deltaTime;
					childOrb[i * 2 + 1].yOffset += targetVelocity[i].y * FPStage.deltaTime;

					childLaser[i].childSprite.enabled = true;

					hbLaser[i].left = childLaser[i].xOffset - 60;
					hbLaser[i].right = childLaser[i].xOffset + 60;
					hbLaser[i].bottom = childLaser[i].yOffset - 10;
					hbLaser[i].top = childLaser[i].yOffset + 10;
					hbLaser[i].enabled = true;

					end[i * 2].x = childOrb[i * 2].xOffset;
					end[i * 2].y = childOrb[i * 2].yOffset;

					end[i * 2 + 1].x = childOrb[i * 2 + 1].xOffset;
					end[i * 2 + 1].y = childOrb[i * 2 + 1].yOffset;
				}
			}

			// CheckOOBB is called for every hbLaser each frame, and from 115 to 140 the hitboxes
			// keep their last bounds and stay enabled. Each overlapping box adds 1 to healthDamage
			// while the player has no invincibility time left. It also spawns a spark three
			// quarters of the way from this enemy to the player, scattered by up to 20.
			for (int i = 0; i < hbLaser.Length; i++)
			{
				if (FPCollision.CheckOOBB(this, hbLaser[i], targetPlayer, targetPlayer.hbTouch))
				{
					if (targetPlayer.invincibilityTime <= 0)
					{
						targetPlayer.healthDamage++;
						FPStage.CreateStageObject(HitSpark.classID, ((targetPlayer.position.x * 3 + position.x) * 0.25f) + UnityEngine.Random.Range(-20f, 20f), ((targetPlayer.position.y * 3 + position.y) * 0.25f) + UnityEngine.Random.Range(-20f, 20f));
					}
				}
			}

			// After 140 the beams and hitboxes switch off, and snapRatio falls by 0.05 per unit,
			// blending the orbs from end back to start. At 0 the timer resets and patrol resumes
			// with range-based activation.
			if (shootTimer > 140)
			{
				for (int i = 0; i < targetCoordinates.Length; i++)
				{
					childLaser[i].childSprite.enabled = false;
					hbLaser[i].enabled = false;

					childOrb[i * 2].xOffset = start[i * 2].x * (1 - snapRatio) + end[i * 2].x * snapRatio;
					childOrb[i * 2].yOffset = start[i * 2].y * (1 - snapRatio) + end[i * 2].y * snapRatio;

					childOrb[i * 2 + 1].xOffset = start[i * 2 + 1].x * (1 - snapRatio) + end[i * 2 + 1].x * snapRatio;
					childOrb[i * 2 + 1].yOffset = start[i * 2 + 1].y * (1 - snapRatio) + end[i * 2 + 1].y * snapRatio;

					childOrb[i * 2].childSprite.sprite = orbSpriteOff;
					childOrb[i * 2 + 1].childSprite.sprite = orbSpriteOff;
				}

				snapRatio = Mathf.Max(snapRatio - 0.05f * FPStage.deltaTime, 0);
				if (snapRatio <= 0)
				{
					shootTimer = 0;
					
					animator.Play("Default");

					state = State_Default;
					activationMode = FPActivationMode.XY_RANGE;
				}
			}
			else
			{
				// Before 140, snapRatio keeps rising, capped at 1.
				snapRatio = Mathf.Min(snapRatio + 0.05f * FPStage.deltaTime, 1);
			}

			InteractWithObjects();
			ShaderUpdate();
		}
		else
		{
			// Without a target the enemy goes straight back to patrol.
			state = State_Default;
			activationMode = FPActivationMode.XY_RANGE;
		}
	}

	private void State_Frozen()
	{
		// Ice block sprites are created once, on the first frozen frame with freezeTimer above 0.
		if (!frozen && freezeTimer > 0)
		{
			iceBlockBack = Instantiate<FPChildSprite>(FPResources.childSprite[1]);
			iceBlockBack.parentObject = this;
			iceBlock = Instantiate<FPChildSprite>(FPResources.childSprite[0]);
			iceBlock.parentObject = this;
			frozen = true;
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Falls under 0.3 gravity per unit, keeps its velocity and spins by deathSpinSpeed each frame
	/// until a terrain check with radius 24 hits. A further kill hit only flashes, plays the KO
	/// sound and clears frozen. A freeze hit moves the enemy to the frozen state.
	/// </summary>
	private void State_Death()
	{
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;

		int damage = DamageCheck();
		switch (damage)
		{
			case FPHitResult.KILL:
				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				frozen = false;
				break;
			case FPHitResult.FREEZE:
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;
		}

		if (FPCollision.CheckTerrainCircle(this, 24))
		{
			// The shuffle hands out debris sprites in random order. Then come one piece per
			// sprite, the crystals, the explosion and removal.
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Sprite temp = debrisSprites[i];
				int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[randomIndex];
				debrisSprites[randomIndex] = temp;
			}

			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Action_Debris(i);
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
		ItemCrystal crystal;
		// Three crystals at 55, 90 and 125 degrees, each with speed 5.
		for (float i = 55; i <= 125; i += 35)
		{
			crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos(Mathf.Deg2Rad * i) * 5;
			crystal.velocity.y = Mathf.Sin(Mathf.Deg2Rad * i) * 5;
		}
	}

	private void Action_Debris(int sprite)
	{
		var debrisTemp = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Each debris piece raises the camera target's screen shake to at least 10 without
		// lowering a larger value.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		// Pieces spread left to right by index. With 4 sprites the centres are -6, -2, 2 and 6,
		// each varied by up to 8. Upward speed is 8 to 20 minus 0.75 of the horizontal speed.
		debrisTemp.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite + 0.5f) * (16f / debrisSprites.Length);
		debrisTemp.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debrisTemp.velocity.x) * 0.75f;
		debrisTemp.gravityStrength = -0.7f;
		debrisTemp.debrisSprite = debrisSprites[sprite];
		debrisTemp.playSound = true;
	}
}
