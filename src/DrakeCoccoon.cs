/*
 * Boss that bobs diagonally inside a rectangle around its start point, alternating walking and
 * shooting phases, then collapses when killed. Update runs the current state delegate only after
 * FPStage.objectsRegistered; every state calls ShaderUpdate, and the two live states share
 * genericTimer, Action_Movement and InteractWithObjects. Start replaces each child-sprite prefab
 * reference with its own instance, and Action_Movement poses those instances every frame, blended
 * by walkState. State_Death sweeps outward from the start point breaking owned webs and weak
 * points, drops through scripted breakables, and once resting on terrain bursts into debris and
 * destroys itself and its child objects.
 */
using System;
using UnityEngine;

public class DrakeCoccoon : FPBaseEnemy {
	public static int classID;

	[Header("Boss Settings")]
	public Vector2 walkRange;
	public float walkStep;
	public float shootDelay;
	public float shootDuration;
	public FPHitBox hbHitGround;

	/// <summary>
	/// Shared phase clock, reset to 0 on each state change; in State_Death it grows three times as
	/// fast and doubles as the half-width of the break sweep.
	/// </summary>
	float genericTimer;

	float flashTime;
	bool flashing;
	bool shot;

	Vector2 start;
	float actualY;
	bool walking = true;
	public float walkSpeed = 5;
	/// <summary>
	/// Blend from 1 (full stride and travel) down to 0 (standing, head lowered), moved by 0.1 per
	/// Action_Movement call toward the value chosen by walking.
	/// </summary>
	float walkState = 1;
	bool walkSound;
	/// <summary>
	/// Update raises it by one per frame until it reaches 2; from then on any InteractWithObjects
	/// call starts State_Death. It is public so it can be set from outside.
	/// </summary>
	[HideInInspector] public float releaseTimer;
	/// <summary>
	/// Stays 0 until the first ground impact while falling, then widens by deltaTime*6 per frame as
	/// the half-width of the breakable sweep around the boss.
	/// </summary>
	float breakTimer;
	/// <summary>
	/// Breakables more than 100 units below this impact height are left out of the sweep.
	/// </summary>
	float lastFloorHitY;
	/// <summary>
	/// Time spent resting on terrain deep in the pit; reset by any frame that fails the check.
	/// </summary>
	float floorTimer;

	[HideInInspector] public Animator animator;
	Renderer render;

	[Header("Child Sprite")]
	public FPChildSprite body;
	public FPChildSprite butt;
	public FPChildSprite frontLeftKnee;
	public FPChildSprite frontRightKnee;
	public FPChildSprite backLeftKnee;
	public FPChildSprite backRightKnee;
	public FPChildSprite frontLeftLeg;
	public FPChildSprite frontRightLeg;
	public FPChildSprite backLeftLeg;
	public FPChildSprite backRightLeg;
	public FPChildSprite neck;
	public FPChildSprite head;
	public FPChildSprite[] leftEar = new FPChildSprite[3];
	public FPChildSprite[] rightEar = new FPChildSprite[3];

	[Header("Sfx Settings")]
	public AudioClip sfxStep;
	public AudioClip sfxOpen;
	public AudioClip sfxShoot;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip[] sfxExplode = new AudioClip[3];
	public AudioClip sfxBigExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Draws the weak-point, block and ground-contact hitboxes as outlines, each edge offset from
	/// the transform position, in red, green and pink.
	/// </summary>
	void OnDrawGizmosSelected () {
		Vector3 vec1;
		vec1.z = 0;
		Vector3 vec2;
		vec2.z = 0;

		if (hbWeakpoint.visible) {
			Gizmos.color = new Color(0.75f,0,0,1);
			vec1.x = transform.position.x + hbWeakpoint.left;
			vec2.x = transform.position.x + hbWeakpoint.right;
			vec1.y = transform.position.y + hbWeakpoint.top;
			vec2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(vec1, vec2);
			vec1.x = transform.position.x + hbWeakpoint.left;
			vec2.x = transform.position.x + hbWeakpoint.right;
			vec1.y = transform.position.y + hbWeakpoint.bottom;
			vec2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(vec1, vec2);
			vec1.x = transform.position.x + hbWeakpoint.left;
			vec2.x = transform.position.x + hbWeakpoint.left;
			vec1.y = transform.position.y + hbWeakpoint.top;
			vec2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(vec1, vec2);
			vec1.x = transform.position.x + hbWeakpoint.right;
			vec2.x = transform.position.x + hbWeakpoint.right;
			vec1.y = transform.position.y + hbWeakpoint.top;
			vec2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(vec1, vec2);
		}
		if (hbBlock.visible) {
			Gizmos.color = new Color(0,0.75f,0,1);
			vec1.x = transform.position.x + hbBlock.left;
			vec2.x = transform.position.x + hbBlock.right;
			vec1.y = transform.position.y + hbBlock.top;
			vec2.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(vec1, vec2);
			vec1.x = transform.position.x + hbBlock.left;
			vec2.x = transform.position.x + hbBlock.right;
			vec1.y = transform.position.y + hbBlock.bottom;
			vec2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(vec1, vec2);
			vec1.x = transform.position.x + hbBlock.left;
			vec2.x = transform.position.x + hbBlock.left;
			vec1.y = transform.position.y + hbBlock.top;
			vec2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(vec1, vec2);
			vec1.x = transform.position.x + hbBlock.right;
			vec2.x = transform.position.x + hbBlock.right;
			vec1.y = transform.position.y + hbBlock.top;
			vec2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(vec1, vec2);
		}
		if (hbHitGround.visible) {
			Gizmos.color = new Color(1,0.7f,0.7f,1);
			vec1.x = transform.position.x + hbHitGround.left;
			vec2.x = transform.position.x + hbHitGround.right;
			vec1.y = transform.position.y + hbHitGround.top;
			vec2.y = transform.position.y + hbHitGround.top;
			Gizmos.DrawLine(vec1, vec2);
			vec1.x = transform.position.x + hbHitGround.left;
			vec2.x = transform.position.x + hbHitGround.right;
			vec1.y = transform.position.y + hbHitGround.bottom;
			vec2.y = transform.position.y + hbHitGround.bottom;
			Gizmos.DrawLine(vec1, vec2);
			vec1.x = transform.position.x + hbHitGround.left;
			vec2.x = transform.position.x + hbHitGround.left;
			vec1.y = transform.position.y + hbHitGround.top;
			vec2.y = transform.position.y + hbHitGround.bottom;
			Gizmos.DrawLine(vec1, vec2);
			vec1.x = transform.position.x + hbHitGround.right;
			vec2.x = transform.position.x + hbHitGround.right;
			vec1.y = transform.position.y + hbHitGround.top;
			vec2.y = transform.position.y + hbHitGround.bottom;
			Gizmos.DrawLine(vec1, vec2);
		}
	}

	/// <summary>
	/// Draws the walk area: walkRange holds half-extents, so the box is twice as wide and tall. It
	/// follows the current transform, not the recorded start.
	/// </summary>
	void OnDrawGizmos () {
		Gizmos.color = new Color(1,1,1,1);
		Vector3 pos;
		Vector3 size;
		
		pos.z = 0;
		size.z = 1;

		size.x = walkRange.x*2;
		size.y = walkRange.y*2;

		pos.y = transform.position.y;
		pos.x = transform.position.x;

		Gizmos.DrawWireCube(pos,size);
	}
	
	/// <summary>
	/// Both velocity components start at walkSpeed, so travel is diagonal and each axis reverses on
	/// its own at the walkRange edges.
	/// </summary>
	void Start () {
		state = new FPObjectState(State_Default);

		start.x = transform.position.x;
		start.y = transform.position.y;

		actualY = transform.position.y;

		velocity.x = walkSpeed;
		velocity.y = walkSpeed;

		// Left-side parts are mirrored with this x scale; Action_Debris later copies each part's
		// localScale, so debris keeps the mirroring.
		Vector3 scaleFlip = new Vector3(-1,1,1);

		body = Instantiate(body);
		body.parentObject = this;
		butt = Instantiate(butt);
		butt.parentObject = this;
		
		neck = Instantiate(neck);
		neck.parentObject = this;
		head = Instantiate(head);
		head.parentObject = this;
		
		frontLeftKnee = Instantiate(frontLeftKnee);
		frontLeftKnee.parentObject = this;
		frontLeftKnee.transform.localScale = scaleFlip;
		frontRightKnee = Instantiate(frontRightKnee);
		frontRightKnee.parentObject = this;
		
		backLeftKnee = Instantiate(backLeftKnee);
		backLeftKnee.parentObject = this;
		backLeftKnee.transform.localScale = scaleFlip;
		backRightKnee = Instantiate(backRightKnee);
		backRightKnee.parentObject = this;

		frontLeftLeg = Instantiate(frontLeftLeg);
		frontLeftLeg.parentObject = this;
		frontLeftLeg.transform.localScale = scaleFlip;
		frontRightLeg = Instantiate(frontRightLeg);
		frontRightLeg.parentObject = this;
		
		backLeftLeg = Instantiate(backLeftLeg);
		backLeftLeg.parentObject = this;
		backLeftLeg.transform.localScale = scaleFlip;
		// Back legs draw at sorting order -4 so they sit behind the body; Action_Debris copies
		// this order to their debris.
		backLeftLeg.childSprite = backLeftLeg.GetComponent<SpriteRenderer>();
		backLeftLeg.childSprite.sortingOrder = -4;
		backRightLeg = Instantiate(backRightLeg);
		backRightLeg.parentObject = this;
		backRightLeg.childSprite = backRightLeg.GetComponent<SpriteRenderer>();
		backRightLeg.childSprite.sortingOrder = -4;

		// Three ear segments per side, mirrored in x and stepping down in y (-30, -14, 10);
		// Action_Movement sets their angles each frame.
		for (int i = 0; i < 3; i++) {
			leftEar[i] = Instantiate(leftEar[i]);
			leftEar[i].parentObject = this;
			leftEar[i].transform.localScale = scaleFlip;

			rightEar[i] = Instantiate(rightEar[i]);
			rightEar[i].parentObject = this;

			switch (i) {
				case 0:
					leftEar[i].xOffset = -26;
					leftEar[i].yOffset = -30;

					rightEar[i].xOffset = 26;
					rightEar[i].yOffset = -30;
					break;

				case 1:
					leftEar[i].xOffset = -34;
					leftEar[i].yOffset = -14;

					rightEar[i].xOffset = 34;
					rightEar[i].yOffset = -14;
					break;

				case 2:
					leftEar[i].xOffset = -34;
					leftEar[i].yOffset = 10;

					rightEar[i].xOffset = 34;
					rightEar[i].yOffset = 10;
					break;
			}
		}

		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}
	
	/// <summary>
	/// The state delegate is skipped until FPStage.objectsRegistered, so states never run before
	/// the stage's object lists exist.
	/// </summary>
	void Update () {
		if (invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}
		if (FPStage.objectsRegistered && state != null) {
			state();
		}

		if (releaseTimer < 2) {
			releaseTimer++;
		}
	}

	/// <summary>
	/// The forced-death check runs before damage, so a boss already in State_Death is not restarted
	/// by it.
	/// </summary>
	void InteractWithObjects () {
		if (releaseTimer >= 2 && state != State_Death) {
			genericTimer = 0;
			velocity.y = 0;
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
		}
		
		switch (DamageCheck()) {
			case FPHitResult.HIT_WEAK:
			flashTime = 2;
			break;

			case 3:
			FPAudio.PlaySfx(sfxBlock);
			break;

			// Resetting genericTimer and velocity.y makes the death sweep start at zero width and
			// the later fall start from rest.
			case FPHitResult.KILL:
			flashTime = 2;
			FPAudio.PlaySfx(sfxKO);

			genericTimer = 0;
			velocity.y = 0;
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			break;
		}
	}

	/// <summary>
	/// flashTime counts down; the flashing flag makes the material swap happen once on entry (index
	/// 1) and once on exit (index 0) instead of every frame.
	/// </summary>
	void ShaderUpdate () {
		if (this != null) {
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null) {
				flashTime -= FPStage.deltaTime;
				if (!flashing) {
					render.material = FPResources.material[1];
					flashing = true;
				}
			}
			else if (flashing && GetComponentInParent<Renderer>() != null) {
				render.material = FPResources.material[0];
				flashing = false;
			}
		}
	}

	/// <summary>
	/// Movement pauses while invincibility is above 2. When genericTimer passes shootDelay the boss
	/// enters State_Shooting with walking off, so walkState winds down to a standstill.
	/// </summary>
	void State_Default () {
		InteractWithObjects();
		if (invincibility <= 2) {
			Action_Movement();
		}

		genericTimer += FPStage.deltaTime;
		if (genericTimer > shootDelay) {
			shot = false;
			state = State_Shooting;
			walking = false;
			genericTimer = 0;
		}
		ShaderUpdate();
	}

	/// <summary>
	/// The spark check runs before the end check, so a frame crossing both thresholds still fires
	/// once; shot limits each phase to one spark, spawned 64 below the boss.
	/// </summary>
	void State_Shooting () {
		InteractWithObjects();
		if (invincibility <= 2) {
			Action_Movement();
		}

		genericTimer += FPStage.deltaTime;
		if (genericTimer > 10 && !shot) {
			shot = true;
			DelaySpark d = (DelaySpark)FPStage.CreateStageObject(DelaySpark.classID, position.x, position.y-64);
			d.parentObject = this;
			d.faction = faction;
			FPAudio.PlaySfx(sfxShoot);
		}
		if (genericTimer > shootDuration) {
			state = State_Default;
			walking = true;
			genericTimer = 0;
		}
		ShaderUpdate();
	}

	/// <summary>
	/// genericTimer sets a window start.x ± genericTimer; e.g. at 30 every owned web and weak point
	/// within 30 of start.x is broken or dropped, so destruction spreads outward.
	/// </summary>
	void State_Death () {
		ShaderUpdate();
		genericTimer += FPStage.deltaTime * 3;
		FPBaseObject obj = null;
		while (FPStage.ForEach(DCWeb.classID, ref obj)) {
			DCWeb web = (DCWeb) obj;
			if (web.parentObject == this) {
				web.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				if ((web.position.x > start.x - genericTimer)
				&& (web.position.x < start.x + genericTimer)) {
					web.Action_Break();
					FPAudio.PlayStaticSfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
				}
			}
		}
		obj = null;
		while (FPStage.ForEach(DCWeakPoint.classID, ref obj)) {
			DCWeakPoint point = (DCWeakPoint) obj;
			if (point.parentObject == this) {
				point.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				if ((point.position.x > start.x - genericTimer)
				&& (point.position.x < start.x + genericTimer)) {
					point.Action_Fall();
				}
			}
		}

		// The fall starts once genericTimer passes 50; velocity.y drops 0.25 per unit of
		// deltaTime, capped at -16.
		if (genericTimer > 50) {
			velocity.y = Mathf.Max(velocity.y-(FPStage.deltaTime*0.25f),-16);

			position.y += velocity.y;
			if (breakTimer > 0) {
				breakTimer += FPStage.deltaTime * 6;
			}

			obj = null;
			// Only scripted-break objects within walkRange.x + 240 of start on either side are
			// touched. Those inside breakTimer of the boss and above the last impact are hit;
			// overlapping the ground hitbox bounces the boss up at 4, records the height and
			// restarts the sweep at 1.
			while (FPStage.ForEach(FPBreakable.classID, ref obj)) {
				FPBreakable breakable = (FPBreakable)obj;

				if (breakable.scriptedBreakOnly &&
				breakable.position.x < start.x + walkRange.x + 240 &&
				breakable.position.x > start.x - walkRange.x - 240) {
					breakable.activationMode = FPActivationMode.ALWAYS_ACTIVE;
					if ((breakable.position.x > position.x - breakTimer) &&
					(breakable.position.x < position.x + breakTimer) &&
					(breakable.position.y > lastFloorHitY - 100)) {
						breakable.Hit();
					}
					if (FPCollision.CheckOOBB(this, hbHitGround, obj, breakable.hbSolid)) {
						velocity.y = 4;
						lastFloorHitY = position.y;
						breakTimer = 1;
						breakable.Hit();
					}
				}
			}

			// floorTimer counts only while the boss is more than 160 below the walk area's bottom
			// edge and its weak-point box touches terrain; after more than 2 units of it the boss
			// explodes.
			if (position.y < start.y - walkRange.y - 160 && FPCollision.CheckTerrainOOBB(this, hbWeakpoint)) {
				floorTimer += FPStage.deltaTime;
			}
			else {
				floorTimer = 0;
			}

			// The first argument to each Action_Debris call picks the debris sprite; body pieces
			// share indices by position on the boss, so matching left and right parts get the same
			// sprite.
			if (floorTimer > 2) {
				Action_ReleaseCrystals();
				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20);
				Action_Debris(0, body);
				Action_Debris(1, body);
				Action_Debris(2, frontLeftLeg);
				Action_Debris(2, frontRightLeg);
				Action_Debris(2, backLeftLeg);
				Action_Debris(2, backRightLeg);
				Action_Debris(3, butt);
				Action_Debris(4, backLeftKnee);
				Action_Debris(4, backRightKnee);
				Action_Debris(5, frontLeftKnee);
				Action_Debris(5, frontRightKnee);
				Action_Debris(6, neck);
				Action_Debris(7, head);
				for (int i = 0; i < 3; i++) {
					Action_Debris(8, leftEar[i]);
					Action_Debris(8, rightEar[i]);
				}

				// Child sprites were instantiated as separate objects in Start, so each is
				// destroyed here along with the boss.
				FPStage.DestroyStageObject(this);
				Destroy(body.gameObject);
				Destroy(butt.gameObject);
				Destroy(frontLeftKnee.gameObject);
				Destroy(frontRightKnee.gameObject);
				Destroy(backLeftKnee.gameObject);
				Destroy(backRightKnee.gameObject);
				Destroy(frontLeftLeg.gameObject);
				Destroy(frontRightLeg.gameObject);
				Destroy(backLeftLeg.gameObject);
				Destroy(backRightLeg.gameObject);
				Destroy(neck.gameObject);
				Destroy(head.gameObject);
				for (int i = 0; i < 3; i++) {
					Destroy(leftEar[i].gameObject);
					Destroy(rightEar[i].gameObject);
				}

				FPAudio.PlaySfx(sfxBigExplode);
			}
		}
	}

	/// <summary>
	/// walkStep is a phase in degrees advancing deltaTime*walkSpeed*2.5 and wrapped below 360. The
	/// step sound plays once per half cycle while its phase is in 160–180 in State_Default, and
	/// re-arms below 140.
	/// </summary>
	void Action_Movement () {
		walkStep += FPStage.deltaTime * walkSpeed * 2.5f;
		if (walkStep >= 360)
			walkStep -= 360;
		if (state == State_Default && Mathf.Repeat(walkStep, 180) > 160 && !walkSound) {
			walkSound = true;
			FPAudio.PlaySfx(sfxStep);
		}
		else if (Mathf.Repeat(walkStep, 180) < 140) {
			walkSound = false;
		}

		// abs(sin) bounces twice per cycle, 0 to 10 above actualY; e.g. walkStep 90 gives +10, 180
		// gives 0.
		position.y = actualY + Mathf.Abs(Mathf.Sin(walkStep* Mathf.Deg2Rad) * 10) * walkState;
		
		for (int i = 0; i < 3; i++) {
			// Ears sway ±8 degrees at double frequency around fanned rest angles of 45, 22.5 and 0
			// (negated on the right).
			leftEar[i].angle = Mathf.Sin(walkStep* Mathf.Deg2Rad * 2) * 8 * walkState + 45 - i * 22.5f;
			rightEar[i].angle = Mathf.Sin(walkStep* Mathf.Deg2Rad * 2) * -8 * walkState - 45 + i * 22.5f;
		}

		// Neck and head bob ±4 a quarter-cycle apart; as walkState falls to 0 both drop by 36.
		neck.yOffset = -52 - Mathf.Sin((walkStep*2 + 90) * Mathf.Deg2Rad) * 4 * walkState - 36 * (1-walkState);
		head.yOffset = -68 - Mathf.Sin((walkStep*2) * Mathf.Deg2Rad) * 4 * walkState - 36 * (1-walkState);

		// Each leg swings by sin(walkStep)*24*walkState degrees on a circle of radius 70 (front)
		// or 64 (back, opposite phase, 54 lower). At walkStep 90 the front right leg sits at about
		// (63.9, 16.5).
		frontLeftLeg.xOffset = Mathf.Cos((Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState) * Mathf.Deg2Rad) * -70;
		frontLeftLeg.yOffset = Mathf.Sin((Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState) * Mathf.Deg2Rad) * -70 - 12;
		frontLeftKnee.xOffset = Mathf.Cos((Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState) * Mathf.Deg2Rad) * -70;
		frontLeftKnee.yOffset = Mathf.Sin((Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState) * Mathf.Deg2Rad) * -70 - 12;
		frontLeftKnee.angle = Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState;

		frontRightLeg.xOffset = Mathf.Cos((Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState) * Mathf.Deg2Rad) * 70;
		frontRightLeg.yOffset = Mathf.Sin((Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState) * Mathf.Deg2Rad) * 70 - 12;
		frontRightKnee.xOffset = Mathf.Cos((Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState) * Mathf.Deg2Rad) * 70;
		frontRightKnee.yOffset = Mathf.Sin((Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState) * Mathf.Deg2Rad) * 70 - 12;
		frontRightKnee.angle = Mathf.Sin(walkStep* Mathf.Deg2Rad) * 24 * walkState;

		backLeftLeg.xOffset = Mathf.Cos((Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState) * Mathf.Deg2Rad) * -64;
		backLeftLeg.yOffset = Mathf.Sin((Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState) * Mathf.Deg2Rad) * -64 + 54;
		backLeftKnee.xOffset = Mathf.Cos((Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState) * Mathf.Deg2Rad) * -64;
		backLeftKnee.yOffset = Mathf.Sin((Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState) * Mathf.Deg2Rad) * -64 + 54;
		backLeftKnee.angle = Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState;

		backRightLeg.xOffset = Mathf.Cos((Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState) * Mathf.Deg2Rad) * 64;
		backRightLeg.yOffset = Mathf.Sin((Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState) * Mathf.Deg2Rad) * 64 + 54;
		backRightKnee.xOffset = Mathf.Cos((Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState) * Mathf.Deg2Rad) * 64;
		backRightKnee.yOffset = Mathf.Sin((Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState) * Mathf.Deg2Rad) * 64 + 54;
		backRightKnee.angle = Mathf.Sin(walkStep* Mathf.Deg2Rad) * -24 * walkState;

		// Travel is scaled by walkState so the boss drifts to a stop while shooting. Reversal
		// requires moving outward past an edge, so an overshoot flips direction once instead of
		// every frame.
		position.x += velocity.x * walkState;
		actualY += velocity.y * walkState;

		if ((velocity.x > 0 && position.x > start.x + walkRange.x) ||
		(velocity.x < 0 && position.x < start.x - walkRange.x)) {
			velocity.x = -velocity.x;
		}
		if ((velocity.y > 0 && actualY > start.y + walkRange.y) ||
		(velocity.y < 0 && actualY < start.y - walkRange.y)) {
			velocity.y = -velocity.y;
		}
		
		if (walking && walkState < 1) {
			walkState += 0.1f;
		}
		else if (!walking && walkState > 0) {
			walkState -= 0.1f;
		}
	}

	/// <summary>
	/// Five crystals fan out at 50, 70, 90, 110 and 130 degrees with speed 5, from 30 above the
	/// boss.
	/// </summary>
	void Action_ReleaseCrystals () {
		for (float a = 50; a <= 130; a += 20) {
			ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y+30);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos(a*Mathf.Deg2Rad)*5;
			crystal.velocity.y = Mathf.Sin(a*Mathf.Deg2Rad)*5;
		}
	}

	/// <summary>
	/// Indices 0–8 are passed in, so debrisSprites must hold at least nine entries. The index sets
	/// a horizontal bias from -8 to 8; with nine sprites, index 0 centres near -7.1 and index 8
	/// near +7.1, plus ±8 random. Faster sideways pieces rise less.
	/// </summary>
	void Action_Debris (int sprite, FPChildSprite parent) {
		Debris d = (Debris)FPStage.CreateStageObject(Debris.classID, parent.transform.position.x, parent.transform.position.y);

		d.velocity.x = UnityEngine.Random.Range(-8f,8f)-8+((sprite+0.5f)*(16f/debrisSprites.Length));
		d.velocity.y = UnityEngine.Random.Range(8f,20f)-Mathf.Abs(d.velocity.x)*0.75f;

		d.gravityStrength = -0.7f;
		d.debrisSprite = debrisSprites[sprite];
		d.playSound = true;
		d.scale = parent.transform.localScale;
		d.spriteRenderer.sortingOrder = parent.childSprite.sortingOrder;
	}
}
