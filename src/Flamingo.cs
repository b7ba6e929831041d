/*
 * Drives a walking enemy that marches its body and two jointed legs between two step limits, turns
 * toward players behind it, fires a beam after a set number of steps, and breaks apart into debris
 * and crystals when killed. Update runs the current state delegate each frame; State_Default poses
 * the shoulder and leg child sprites from a single walk phase, walkStep, which eases toward
 * targetStep while a shared timer paces the next step or shot. InteractWithObjects handles turning
 * and damage and can switch the state to State_Frozen or State_Death. ShaderUpdate runs at the end
 * of every state to swap in the hit-flash material while flashTime lasts.
 */
using System;
using UnityEngine;


public class Flamingo : FPBaseEnemy {
	
	public static int classID;
	
	// Settings
	
	[HideInInspector] public Animator animator;
	private Renderer render;
	/// <summary>
	/// Sign of the next targetStep change, +1 or -1; flipped whenever targetStep reaches maxStep or
	/// minStep.
	/// </summary>
	private int walkDirection = +1;
	
	[Header("Flamingo Settings")]
	public float walkSpeed;
	public float walkFrequency;
	public float walkStep;
	/// <summary>
	/// Vertical rest height taken once in Start; the body bob is always measured from it, so moving
	/// the object afterwards does not shift the bob.
	/// </summary>
	private float startY;
	/// <summary>
	/// Walk phase in degrees that walkStep eases toward; it moves in jumps of 180, one leg swing
	/// per step.
	/// </summary>
	public float targetStep;
	public float minStep;
	public float maxStep;
	/// <summary>
	/// Shared timer that paces steps and shots in State_Default and counts the explosion sequence
	/// in State_Death; it is reset to 0 on a kill so the death timeline starts fresh.
	/// </summary>
	private float genericTimer;
	
	/// <summary>
	/// While above zero, this blocks both stepping and shooting; it is set to 2 when a turn
	/// completes.
	/// </summary>
	private float shootDelayTimer;
	
	private bool turning = false;
	private float turnTime;
	
	private float flashTime = 0f;
	private bool flashing = false;
	
	/// <summary>
	/// Steps left before a shot is allowed; it drops by one on each new step and is reset to
	/// stepsBeforeShooting after firing.
	/// </summary>
	public int weaponCountdown;
	
	/// <summary>
	/// Limits firing to once per step; it is cleared when the next step is scheduled.
	/// </summary>
	private bool hasShot;
	/// <summary>
	/// Makes the step sound play once per step; it is cleared each time targetStep moves.
	/// </summary>
	private bool stepped = false;
	/// <summary>
	/// Prevents a second turn until the next step is scheduled, even if a player stays behind.
	/// </summary>
	private bool hasTurned = false;
	public int stepsBeforeShooting = 3;
	
	
	[Header("Child Sprite")]
	public float spriteYOffset;
	
	public FPChildSprite shoulderSprite;
	
	public FPChildSprite frontLegSpriteA;
	public FPChildSprite frontLegSpriteB;
	public FPChildSprite frontLegSpriteC;
	public FPChildSprite frontLegSpriteD;
	/// <summary>
	/// The foot frame is picked by an index clamped to 0..2, so this array is read at indices 0 to
	/// 2.
	/// </summary>
	public Sprite[] frontLegSpriteDFrames = new Sprite[1];
	
	public FPChildSprite backLegSpriteA;
	public FPChildSprite backLegSpriteB;
	public FPChildSprite backLegSpriteC;
	public FPChildSprite backLegSpriteD;
	public Sprite[] backLegSpriteDFrames = new Sprite[1];
	
	
	[Header("Sfx Settings")]
	public AudioClip sfxStep;
	public AudioClip sfxShoot;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	
	public AudioClip[] sfxExplode = new AudioClip[3];
	public AudioClip sfxBigExplode;
	
	[Header("Debris Sprites")]
	// Debris
	public Sprite[] debrisSprites = new Sprite[4];
	
	
	// Callback when Unity renders gizmos for the selected object
	private void OnDrawGizmosSelected() {
		
		// Weakpoint hitbox visualization
		if(this.hbWeakpoint.visible == true) {
			// Draws the weakpoint box outline using hitbox edges taken as offsets from the
			// transform position.
			Gizmos.color = new UnityEngine.Color(0.75f, 0.0f, 0.0f, 1.0f); // red
			
			Vector3 pointA;
			pointA.z = 0f;
			Vector3 pointB;
			pointB.z = 0f;
			
			// top line
			pointA.x = this.transform.position.x + hbWeakpoint.left;
			pointB.x = this.transform.position.x + hbWeakpoint.right;
			pointA.y = this.transform.position.y + hbWeakpoint.top;
			pointB.y = this.transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(pointA, pointB);
			
			// bottom line
			pointA.x = this.transform.position.x + hbWeakpoint.left;
			pointB.x = this.transform.position.x + hbWeakpoint.right;
			pointA.y = this.transform.position.y + hbWeakpoint.bottom;
			pointB.y = this.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pointA, pointB);
			
			// left line
			pointA.x = this.transform.position.x + hbWeakpoint.left;
			pointB.x = this.transform.position.x + hbWeakpoint.left;
			pointA.y = this.transform.position.y + hbWeakpoint.top;
			pointB.y = this.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pointA, pointB);
			
			// right line
			pointA.x = this.transform.position.x + hbWeakpoint.right;
			pointB.x = this.transform.position.x + hbWeakpoint.right;
			pointA.y = this.transform.position.y + hbWeakpoint.top;
			pointB.y = this.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pointA, pointB);
		}
		
		// Body hitbox visualization
		if(this.hbBlock.visible == true) {
			Gizmos.color = new UnityEngine.Color(0.0f, 0.75f, 0.0f, 1.0f); // green
			
			Vector3 pointA;
			pointA.z = 0f;
			Vector3 pointB;
			pointB.z = 0f;
			
			// top line
			pointA.x = this.transform.position.x + hbBlock.left;
			pointB.x = this.transform.position.x + hbBlock.right;
			pointA.y = this.transform.position.y + hbBlock.top;
			pointB.y = this.transform.position.y + hbBlock.top;
			Gizmos.DrawLine(pointA, pointB);
			
			// bottom line
			pointA.x = this.transform.position.x + hbBlock.left;
			pointB.x = this.transform.position.x + hbBlock.right;
			pointA.y = this.transform.position.y + hbBlock.bottom;
			pointB.y = this.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pointA, pointB);
			
			// left line
			pointA.x = this.transform.position.x + hbBlock.left;
			pointB.x = this.transform.position.x + hbBlock.left;
			pointA.y = this.transform.position.y + hbBlock.top;
			pointB.y = this.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pointA, pointB);
			
			// right line
			pointA.x = this.transform.position.x + hbBlock.right;
			pointB.x = this.transform.position.x + hbBlock.right;
			pointA.y = this.transform.position.y + hbBlock.top;
			pointB.y = this.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pointA, pointB);
		}
	}
	
	// Callback when Unity renders a gizmo
	private void OnDrawGizmos() {
		// Marks the ground area swept by a full walk cycle. For example, minStep 0 and maxStep 360
		// give a box 144 wide, centred 72 left of the object, spanning x-144 to x and sitting 81
		// below it.
		Gizmos.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
		
		Vector3 boxCenter;
		boxCenter.z = 0f;
		Vector3 boxSize;
		boxSize.z = 1f;
		boxSize.x = (maxStep - minStep) * 0.4f;
		boxSize.y = 12f;
		boxCenter.x = this.transform.position.x - maxStep * 0.2f - minStep * 0.2f;
		boxCenter.y = this.transform.position.y - 81;
		Gizmos.DrawWireCube(boxCenter, boxSize);
	}
	
	
	private void Start() {
		// The state delegate is set before base.Start, so the first Update already has a state to
		// run.
		state = new FPObjectState(State_Default);
		// The rest height is captured here, before State_Default starts rewriting position.y each
		// frame.
		startY = this.transform.position.y;
		
		// Each child sprite field holds a prefab reference. It is replaced by its own instance,
		// and parentObject ties that instance to this enemy so State_Default's offsets and angles
		// move it; State_Death destroys these instances.
		shoulderSprite = Instantiate(shoulderSprite);
		shoulderSprite.parentObject = this;
		
		frontLegSpriteA = Instantiate(frontLegSpriteA);
		frontLegSpriteA.parentObject = this;
		frontLegSpriteB = Instantiate(frontLegSpriteB);
		frontLegSpriteB.parentObject = this;
		frontLegSpriteC = Instantiate(frontLegSpriteC);
		frontLegSpriteC.parentObject = this;
		frontLegSpriteD = Instantiate(frontLegSpriteD);
		frontLegSpriteD.parentObject = this;
		
		backLegSpriteA = Instantiate(backLegSpriteA);
		backLegSpriteA.parentObject = this;
		backLegSpriteB = Instantiate(backLegSpriteB);
		backLegSpriteB.parentObject = this;
		backLegSpriteC = Instantiate(backLegSpriteC);
		backLegSpriteC.parentObject = this;
		backLegSpriteD = Instantiate(backLegSpriteD);
		backLegSpriteD.parentObject = this;
		
		this.animator = this.GetComponent<Animator>();
		this.render = this.GetComponentInParent<Renderer>();
		
		base.Start();
        
        // The registered type ID is stored statically and reused as this instance's objectID.
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
        this.objectID = classID;
	}
	
	private void Update() {
		// Handle the invincibility timer
		if(this.invincibility > 0) {
			// Timers tick in FPStage.deltaTime units, which are the same units used for turnTime,
			// walkFrequency and the death timeline.
			this.invincibility -= FPStage.deltaTime;
		}
		
		if (this.shootDelayTimer > 0f)
			this.shootDelayTimer -= FPStage.deltaTime;
		
		// Invoke the current state
		if(FPStage.objectsRegistered == true && state != null) {
			state();
		}
		
		// Mirroring is done through scale.x alone; the leg poses handle facing separately by using
		// their own formulas for each direction.
		if(this.direction == FPDirection.FACING_LEFT) {
			this.scale.x = -1f;
		} else {
			this.scale.x = 1f;
		}
	}
	
	private void InteractWithObjects() {
		
		FPBaseObject obj = null;
		float distanceCompare = 10000f;
		
		// Iterate through each player
		while(FPStage.ForEach(FPPlayer.classID, ref obj)) {
			
			// Get the distance
			float distance = Mathf.Abs(obj.position.x - this.position.x);
			
			// The nearest player is stored
			if(distance < distanceCompare) {
				distanceCompare = distance;
			}

			// A turn starts only when a player is on the side the body faces away from, the legs
			// have settled on targetStep, and no turn or shot has happened this step.
			if (((obj.position.x < this.position.x && this.direction == FPDirection.FACING_RIGHT) ||
			     (obj.position.x > this.position.x && this.direction == FPDirection.FACING_LEFT))
			    && this.walkStep == this.targetStep && !this.turning && !this.hasShot && !this.hasTurned) {
				this.turning = true;
				// Turn length in deltaTime units; State_Default counts it down and flips direction
				// once it reaches zero.
				this.turnTime = 10f;
				this.hasTurned = true;
			}
		}
		
		// The hit result decides the reaction; a weak hit only starts the flash countdown that
		// ShaderUpdate uses.
		switch (this.DamageCheck())
        {
			case FPHitResult.HIT_WEAK:
				flashTime = 2f;
				break;
			case FPHitResult.KILL:
				this.flashTime = 2f;
				FPAudio.PlaySfx(sfxKO);
				this.genericTimer = 0;
				this.state = new FPObjectState(this.State_Death);
				// Keeps the object updating off-screen so the death sequence always finishes and
				// the object gets destroyed.
				this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				break;
			// This case value plays the block sound and nothing else.
			case 3:
				FPAudio.PlaySfx(sfxBlock);
				break;
			case FPHitResult.FREEZE:
				// Health is set to 1 while frozen, and the animator is paused so the pose holds.
				this.health = 1;
				this.state = new FPObjectState(this.State_Frozen);
				this.animator.speed = 0;
				break;
		}
	}
	
	private void ShaderUpdate() {
		
		if (this != null) { //Apply the flash
			// flashTime counts down each call. The flashing flag ensures the material is swapped
			// only once when the flash starts and once when it ends, not every frame.
			if (this.flashTime > 0){
				this.flashTime = this.flashTime - FPStage.deltaTime;
				if (!flashing && GetComponentInParent<Renderer>() != null){
					render.material = FPResources.material[1];
					flashing = true;
				}
			}
			else if (flashing && GetComponentInParent<Renderer>() != null) { //Reset the flash
				render.material = FPResources.material[0];
				flashing = false;

			}
		}
	}
	
	
	private void State_Default() {
		
		this.InteractWithObjects();
		
		if (turning == true) {
			// During a turn, walkStep does not advance, so the leg pose below stays fixed for the
			// whole turnTime.
			this.animator.Play("Turn");
			float thighLength = -46;
			float shinLength = -36;
			//Making a turn!
			this.shoulderSprite.childSprite.enabled = false;

			//Apply offsets
			
			//[1]
			this.frontLegSpriteA.xOffset = 15;
			this.frontLegSpriteA.angle = 0;
			
			this.frontLegSpriteB.xOffset = 15;
			this.frontLegSpriteB.yOffset = thighLength;
 
			this.frontLegSpriteC.xOffset = 15;
			this.frontLegSpriteC.yOffset = thighLength;

			//Feet work in different ways on a turn, so
			this.frontLegSpriteC.angle = Mathf.Sin(Mathf.Deg2Rad * ((walkStep + 180) - 80) ) * (-90) + 90;
			this.frontLegSpriteD.xOffset = 15;
			this.frontLegSpriteD.yOffset = frontLegSpriteC.yOffset + Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (((walkStep + 180) - 80)))) * (-60) + 60)) * shinLength;
			
			// Frame index = clamp(sin(walkStep+270)*2+1, 0, 2), truncated to an integer; this
			// selects the foot frame for the turning pose.
			this.frontLegSpriteD.childSprite.sprite = this.frontLegSpriteDFrames[(int)Mathf.Min( Mathf.Max(0, Mathf.Sin(Mathf.Deg2Rad*(walkStep + 270))*2+1), 2)];
			
			//[2]
			this.backLegSpriteA.xOffset = -15;
			this.backLegSpriteA.angle = 0;
			
			this.backLegSpriteB.xOffset = -15;
			this.backLegSpriteB.yOffset = thighLength;
        
			this.backLegSpriteC.xOffset = -15;
			this.backLegSpriteC.yOffset = thighLength;
			this.backLegSpriteC.angle = Mathf.Sin(Mathf.Deg2Rad * (walkStep-80) ) * (-90) + 90;

			this.backLegSpriteD.xOffset = -15;
			this.backLegSpriteD.yOffset = backLegSpriteC.yOffset + Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep-80))) * (-60) + 60)) * shinLength;

			this.backLegSpriteD.childSprite.sprite = this.backLegSpriteDFrames[(int)Mathf.Min( Mathf.Max(0, Mathf.Sin(Mathf.Deg2Rad*(walkStep + 90))*2+1), 2)];
			//END
			
			//Ok, now for the actual turning
			this.turnTime -= FPStage.deltaTime;
			// When the turn ends, the direction is flipped and shootDelayTimer is set to 2, so the
			// enemy waits before it steps or fires.
			if (this.turnTime <= 0) {
				if (this.direction == FPDirection.FACING_RIGHT) {
					this.direction = FPDirection.FACING_LEFT;
				}
				else {
					this.direction = FPDirection.FACING_RIGHT;
				}

				this.turning = false;
				this.shootDelayTimer = 2f;
				this.shoulderSprite.childSprite.enabled = true;
			}
		}
		else if(this.direction == FPDirection.FACING_RIGHT) {
			this.animator.Play("Default");
			float thighLength = -46;
			float shinLength = -36;
			
			// Move the sprites
			this.position.y = (this.startY - 21) + Mathf.Abs(Mathf.Cos((Mathf.Deg2Rad * walkStep))) * 22;
			
			// Weird offsets for some patterns...
			if(walkStep == 0 ) {
				this.shoulderSprite.yOffset = (int)spriteYOffset;
				this.frontLegSpriteA.yOffset = (int)spriteYOffset;
			}

			this.shoulderSprite.xOffset = -15;
			this.frontLegSpriteA.xOffset = -15;
			// Hip swing ranges from -30 to +30 degrees; the back leg uses walkStep+180, so the two
			// legs are always half a cycle apart.
			this.frontLegSpriteA.angle = Mathf.Sin(Mathf.Deg2Rad * walkStep) * -30;
			
			// The knee is placed thighLength from the hip along the hip angle; sin(phase)*0.5 is
			// the swing in radians.
			this.frontLegSpriteB.xOffset = frontLegSpriteA.xOffset + Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad * (walkStep)) * 0.5f) * thighLength;
			this.frontLegSpriteB.yOffset = frontLegSpriteA.yOffset + Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad * (walkStep)) * 0.5f) * thighLength;
			
			this.frontLegSpriteC.xOffset = frontLegSpriteB.xOffset;
			this.frontLegSpriteC.yOffset = frontLegSpriteB.yOffset;
			// Lower-leg angle = sin(walkStep-80)*-60+60, which ranges from 0 to 120. For example,
			// walkStep 170 gives 0, and walkStep 350 gives 120.
			this.frontLegSpriteC.angle = Mathf.Sin(Mathf.Deg2Rad * (walkStep-80) ) * (-60) + 60;
			
			// The foot is placed at the end of the shin, shinLength from the knee. The shin angle in
			// degrees is the same expression used for the lower-leg angle.
			this.frontLegSpriteD.xOffset = frontLegSpriteC.xOffset - Mathf.Sin(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * ((walkStep - 80)))) * -60 + 60)) * shinLength;
			this.frontLegSpriteD.yOffset = frontLegSpriteC.yOffset + Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * ((walkStep - 80)))) * -60 + 60)) * shinLength;
			
			// Index = clamp(cos(walkStep)*2+1, 0, 2), truncated to an integer. For example,
			// walkStep 0 gives 3, clamped to 2; walkStep 90 gives 1; walkStep 180 gives -1,
			// clamped to 0.
			this.frontLegSpriteD.childSprite.sprite = this.frontLegSpriteDFrames[(int)Mathf.Min( Mathf.Max(0, Mathf.Sin(Mathf.Deg2Rad*(walkStep + 90))*2+1), 2)];
			
			if(walkStep == 180) {
				this.backLegSpriteA.yOffset = (int)spriteYOffset;
			}
			
			this.backLegSpriteA.xOffset = -1;
			this.backLegSpriteA.angle = Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180)) * -30;
        
			this.backLegSpriteB.xOffset = backLegSpriteA.xOffset + Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad*(walkStep + 180))*0.5f) * thighLength;
			this.backLegSpriteB.yOffset = backLegSpriteA.yOffset + Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad*(walkStep + 180))*0.5f) * thighLength;
        
			this.backLegSpriteC.xOffset = backLegSpriteB.xOffset;
			this.backLegSpriteC.yOffset = backLegSpriteB.yOffset;
			this.backLegSpriteC.angle = Mathf.Sin(Mathf.Deg2Rad * ((walkStep + 180)-80) ) * (-60) + 60;

			this.backLegSpriteD.xOffset = backLegSpriteC.xOffset - Mathf.Sin(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * ((walkStep + 180) - 80))) * -60 + 60)) * shinLength;
			this.backLegSpriteD.yOffset = backLegSpriteC.yOffset + Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * ((walkStep + 180) - 80))) * -60 + 60)) * shinLength;

			this.backLegSpriteD.childSprite.sprite = this.backLegSpriteDFrames[(int)Mathf.Min( Mathf.Max(0, Mathf.Sin(Mathf.Deg2Rad*(walkStep + 270))*2+1), 2)];
			//END
			
			if(walkStep > targetStep) {
				this.position.x += walkSpeed * 0.4f;
				walkStep = Mathf.Max(targetStep, walkStep - (FPStage.deltaTime * walkSpeed));
			}
			
			if(walkStep < targetStep) {
				this.position.x -= walkSpeed * 0.4f;
				walkStep = Mathf.Min(targetStep, walkStep + (FPStage.deltaTime * walkSpeed));
			}
			// Once walkStep is within 90 degrees of targetStep, about halfway through a 180 step,
			// the step sound plays once.
			if (!this.stepped && Mathf.Abs(targetStep-walkStep) <= 90) {
				FPAudio.PlaySfx(this.sfxStep); this.stepped = true;
			}

		}
		else if (this.direction == FPDirection.FACING_LEFT) {
			this.animator.Play("Default");
			float thighLength = -46;
			float shinLength = -36;
			
			// Move the sprites
			this.position.y = (this.startY - 24) + Mathf.Abs(Mathf.Cos((Mathf.Deg2Rad * walkStep))) * 22;
			
			// Weird offsets for some patterns...
			if(walkStep == 180) {
				this.shoulderSprite.yOffset = (int)spriteYOffset;
				this.frontLegSpriteA.yOffset = (int)spriteYOffset;
			}
			
			//IMPORTANT - FACING LEFT REVERSES A + B, C + D, 180 degree gap +
			this.shoulderSprite.xOffset = 15;
			this.frontLegSpriteA.xOffset = 15;
			this.frontLegSpriteA.angle = Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180) ) * -30;
			
			this.frontLegSpriteB.xOffset = frontLegSpriteA.xOffset + Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180)) * 0.5f) * thighLength;
			this.frontLegSpriteB.yOffset = frontLegSpriteA.yOffset + Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180)) * 0.5f) * thighLength;
			
			this.frontLegSpriteC.xOffset = frontLegSpriteB.xOffset;
			this.frontLegSpriteC.yOffset = frontLegSpriteB.yOffset;
			// This lower-leg angle ranges from -120 to 0, the negative of the right-facing range.
			this.frontLegSpriteC.angle = (Mathf.Sin(Mathf.Deg2Rad * ((walkStep + 180) - 80) ) * (60) - 60);
			
			this.frontLegSpriteD.xOffset = frontLegSpriteC.xOffset + Mathf.Sin(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * ((walkStep + 180) - 80))) * -60 + 60)) * shinLength;
			this.frontLegSpriteD.yOffset = frontLegSpriteC.yOffset + Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * ((walkStep + 180) - 80))) * -60 +  60)) * shinLength;
			
			this.frontLegSpriteD.childSprite.sprite = this.frontLegSpriteDFrames[(int)Mathf.Min( Mathf.Max(0, Mathf.Sin(Mathf.Deg2Rad*(walkStep + 270))*2+1), 2)];
			
			if(walkStep == 0) {
				this.backLegSpriteA.yOffset = (int)spriteYOffset;
			}
			
			this.backLegSpriteA.xOffset = 1;
			this.backLegSpriteA.angle = Mathf.Sin(Mathf.Deg2Rad * (walkStep) ) * -30;
        
			// Subtracting a value times (0-thighLength) equals adding it times thighLength, so
			// this has the same form as the front knee.
			this.backLegSpriteB.xOffset = backLegSpriteA.xOffset - Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad*(walkStep))*0.5f) * (0-thighLength);
			this.backLegSpriteB.yOffset = backLegSpriteA.yOffset + Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad*(walkStep))*0.5f) * thighLength;
        
			this.backLegSpriteC.xOffset = backLegSpriteB.xOffset;
			this.backLegSpriteC.yOffset = backLegSpriteB.yOffset;
			this.backLegSpriteC.angle = Mathf.Sin(Mathf.Deg2Rad * ((walkStep) - 80) ) * (60) - 60;

			this.backLegSpriteD.xOffset = backLegSpriteC.xOffset - Mathf.Sin(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * ((walkStep - 80)))) * -60 + 60)) * (0-shinLength);
			this.backLegSpriteD.yOffset = backLegSpriteC.yOffset + Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad *  ((walkStep - 80)))) * -60 + 60)) * shinLength;

			this.backLegSpriteD.childSprite.sprite = this.backLegSpriteDFrames[(int)Mathf.Min( Mathf.Max(0, Mathf.Sin(Mathf.Deg2Rad*(walkStep + 90))*2+1), 2)];
			//END
			
			if(walkStep > targetStep) {
				this.position.x += walkSpeed * 0.4f;
				walkStep = Mathf.Max(targetStep, walkStep - (FPStage.deltaTime * walkSpeed));
			}
			
			if(walkStep < targetStep) {
				this.position.x -= walkSpeed * 0.4f;
				walkStep = Mathf.Min(targetStep, walkStep + (FPStage.deltaTime * walkSpeed));
			}
			if (!this.stepped && Mathf.Abs(targetStep-walkStep) <= 90) {
				FPAudio.PlaySfx(this.sfxStep); this.stepped = true;
			}
		}
		
		// genericTimer only advances once the legs have settled. Both the shot delay (over 2) and
		// the next step (over walkFrequency) are measured from when the step was reached.
		if (this.walkStep == this.targetStep) { //All this to shoot AFTER the last step...
			this.genericTimer += FPStage.deltaTime;

			if (this.weaponCountdown <= 0 && !this.hasShot && this.genericTimer > 2f && this.shootDelayTimer <= 0f && !this.turning) {
				this.hasShot = true;
				this.weaponCountdown = stepsBeforeShooting;
				// A shot resets the timer to -40, so the next step waits 40 extra units plus
				// walkFrequency.
				this.genericTimer = -40;
				
				ChargeBeam newBeam = (ChargeBeam)FPStage.CreateStageObject(ChargeBeam.classID, this.position.x, this.position.y);
            
				if (this.direction == FPDirection.FACING_LEFT)
				{
					newBeam.direction = FPDirection.FACING_LEFT;
				}
				else
				{
					newBeam.direction = FPDirection.FACING_RIGHT;
				}

				// The beam starts at the foot whose lowest sprite sits below its knee sprite;
				// otherwise it starts at the back foot. The offsets are added to the body
				// position.
				if (this.frontLegSpriteD.yOffset > this.frontLegSpriteC.yOffset) //Choose what foot is off the ground
				{

					newBeam.position.x += frontLegSpriteD.xOffset;
					newBeam.position.y += frontLegSpriteD.yOffset;
				}
				else
				{
					newBeam.position.x += backLegSpriteD.xOffset;
					newBeam.position.y += backLegSpriteD.yOffset;
				}

				FPAudio.PlaySfx(this.sfxShoot);
			}
		}

		// Update the walking state 'step' over time based on the walkFrequency
		if(this.genericTimer > this.walkFrequency && this.shootDelayTimer <= 0 && !this.turning) {
			this.genericTimer = 0;
			this.hasShot = false;
			this.hasTurned = false;


			if (this.walkDirection == 1 && this.targetStep < this.maxStep) {
				this.targetStep += 180;
				this.weaponCountdown--;
				this.stepped = false;
			} else if (this.walkDirection == -1 && this.targetStep > this.minStep) {
				this.targetStep -= 180;
				this.weaponCountdown--;
				this.stepped = false;
			} else {
				this.walkDirection *= -1;
				// On a direction flip no step is taken this time; the timer restarts at 30 rather
				// than 0, so the next step comes sooner than a normal wait.
				this.genericTimer = 30;
			}
		}
		
		this.ShaderUpdate();
	}
	
	
	private void State_Frozen() {
		// The ice block sprites are created only on the first frame with freezeTimer above zero;
		// the frozen flag stops them being created again.
		if (!this.frozen && this.freezeTimer > 0) {
			this.useScaling = false;
			
			this.iceBlockBack = Instantiate(FPResources.childSprite[1]);
			this.iceBlockBack.parentObject = this;
			// Both ice blocks are stretched to twice their height and lowered by 8 to cover the
			// tall body.
			this.iceBlockBack.transform.localScale = new Vector3(1f, 2f, 1f);
			this.iceBlockBack.yOffset = -8f;

            this.iceBlock = Instantiate(FPResources.childSprite[0]);
			this.iceBlock.parentObject = this;
			this.iceBlock.transform.localScale = new Vector3(1f, 2f, 1f);
			this.iceBlock.yOffset = -8f;
			
			this.frozen = true;
		}

		// Damage checks keep running while frozen, so the enemy can still be killed or hit while
		// it is held in this state.
		this.InteractWithObjects();
		this.ShaderUpdate();
	}
	
	// Enters after a certain damage
	private void State_Death() {
		// With the animator stopped, the pose holds while the explosions play.
		this.animator.speed = 0;

		this.genericTimer += FPStage.deltaTime;
		
		// genericTimer starts from 0 at the kill. Explosions fire on every frame whose timer falls
		// in the first unit of each 6-unit window, that is 0 to 1 and 6 to 7.
		if(Mathf.Repeat(this.genericTimer, 6f) < 1) {
				
			FPStage.CreateStageObject(Explosion.classID, (this.position.x + UnityEngine.Random.Range(-24f, 24f)), (this.position.y + UnityEngine.Random.Range(-24f, 24f)));
			this.flashTime = 2f;
			FPAudio.PlaySfx(this.sfxExplode[UnityEngine.Random.Range(0, this.sfxExplode.Length)]);
		}

		// After 10 units, the body breaks up: debris, crystals, a final explosion, then removal of
		// the object and every child sprite instance created in Start.
		if (this.genericTimer > 10f) {

			int i;
			int j;

			// Randomize array
			for(i = 0; i < this.debrisSprites.Length; i++) {
				Sprite debrisBack = this.debrisSprites[i];
				j = UnityEngine.Random.Range(i, this.debrisSprites.Length);
				
				this.debrisSprites[i] = this.debrisSprites[j];
				this.debrisSprites[j] = debrisBack;
			}
			
			// Spawn debris
			for(i = 0; i < this.debrisSprites.Length; i++) {
				this.Action_Debris(i);
			}
			
			this.Action_ReleaseCrystals();
            
			FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);
			
			FPStage.DestroyStageObject(this);
			
			Destroy(this.shoulderSprite.gameObject);
        
			Destroy(this.frontLegSpriteA.gameObject);
			Destroy(this.frontLegSpriteB.gameObject);
			Destroy(this.frontLegSpriteC.gameObject);
			Destroy(this.frontLegSpriteD.gameObject);
        
			Destroy(this.backLegSpriteA.gameObject);
			Destroy(this.backLegSpriteB.gameObject);
			Destroy(this.backLegSpriteC.gameObject);
			Destroy(this.backLegSpriteD.gameObject);
			
			FPAudio.PlaySfx(this.sfxBigExplode);
		}
		
		
		this.ShaderUpdate();
        return;
    }
	
	
	private void Action_ReleaseCrystals() {
		ItemCrystal crystalRelease;
        // The angle runs 55, 90, 125, giving three crystals fanned upward at speed 5. For example,
        // 55 degrees gives a velocity of about (2.87, 4.10).
        for (float dir = 55f; dir <= 125f; dir += 35f)
        {
            crystalRelease = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, this.position.x, this.position.y);
            crystalRelease.state = crystalRelease.State_Released;
            crystalRelease.velocity.x = Mathf.Cos(dir * Mathf.Deg2Rad) * 5f;
            crystalRelease.velocity.y = Mathf.Sin(dir * Mathf.Deg2Rad) * 5f;
        }
	}
	
	private void Action_Debris(int sprite) {
		Debris newDebris = (Debris)FPStage.CreateStageObject(Debris.classID, this.position.x, this.position.y);
		// Each debris piece gets its own horizontal lane based on its index, plus a random spread
		// of ±8. With 4 sprites, the lane centres are -6, -2, 2 and 6.
		newDebris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite + 0.5f) * (16f / this.debrisSprites.Length);
		// Pieces thrown wider get less lift, losing 0.75 of their horizontal speed from the random
		// upward speed of 8 to 20.
		newDebris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(newDebris.velocity.x) * 0.75f;
		newDebris.gravityStrength = -0.7f;
		newDebris.debrisSprite = this.debrisSprites[sprite];
	}
}
