/*
 * An enemy that waits out of sight until a player enters a rectangular zone, then drills outward
 * along a chain of angles, spins its blade to hurt players, pauses, and retraces its path back to
 * where it started. Update runs whichever state delegate is current, and the states chain Default,
 * Appear, Spin, Delay, Retreat and back to Default, while InteractWithObjects can switch to Frozen
 * or Death on a damage result. Appear and Retreat share origin, offset, currentTargetAngle,
 * angleChangeTimer and the tail arrays, so Retreat unwinds what Appear recorded. Each state ends
 * with ShaderUpdate, which applies and clears the white flash that damage sets.
 */
using UnityEngine;
using System;

public class LineCutter : FPBaseEnemy
{
	/// <summary>
	/// Set in Start from FPStage.RegisterObjectType; static, so all instances share it, and each
	/// copies it into objectID.
	/// </summary>
	public static int classID;
	
	/// <summary>
	/// flashTime counts down in ShaderUpdate; flashing records whether the flash material is on, so
	/// materials are swapped only once per change.
	/// </summary>
	private float flashTime;
	private bool flashing;
	
	/// <summary>
	/// Reused by every state: a cooldown in Default, travel time in Appear and Retreat, and frame
	/// counts in Spin and Delay.
	/// </summary>
	private float genericTimer;
	/// <summary>
	/// Paces the dig debris spawned in Appear.
	/// </summary>
	private float digTimer;
	
	/// <summary>
	/// Assigned from hbBlock in Start.
	/// </summary>
	[HideInInspector] public FPHitBox hbAttack;
	
	[HideInInspector] public SpriteRenderer spriteRenderer;
	
	//Detection Zone
	[Header ("LineCutter Settings")]
	public Vector2 detectionRange;
	/// <summary>
	/// detectionRange holds half-extents: the zone spans offset centre plus or minus range on each
	/// axis.
	/// </summary>
	public Vector2 detectionOffset;
	
	public Sprite[] bladeSprites;
	
	//Movement
	[Header ("Path Movement")]
	public float[] targetAngle;
	/// <summary>
	/// Index 0 only sets the dig debris direction; the path starts at index 1.
	/// timeBeforeAngleChange is in timer units advanced by deltaTime times the state's timeMove.
	/// </summary>
	public float timeBeforeAngleChange;
	/// <summary>
	/// Appear and Retreat each end when genericTimer reaches this value.
	/// </summary>
	public float duration;
	
	private int currentTargetAngle;
	private float angleChangeTimer;
	
	/// <summary>
	/// Restored at the end of Retreat so the enemy is reset for the next trigger.
	/// </summary>
	private float startRotation;
	
	//Child Objects
	[Header ("Child Objects")]
	public FPChildSprite faceSprite;
	public FPChildSprite[] tailSprites;
	
	/// <summary>
	/// origin is fixed when the player is detected; offset accumulates travel, and position is
	/// origin plus offset.
	/// </summary>
	private Vector2 origin;
	private Vector2 offset;
	
	/// <summary>
	/// World position and angle where each tail segment was dropped; an x of 0 or less marks a slot
	/// as unused, and the loops skip it.
	/// </summary>
	private Vector2[] tailSpritePos;
	private float[] tailSpriteAngle;
	
	private int currentTailSprite;
	
	private float tailSpriteTimer;
	
	//Sfx Settings
	[Header ("Sfx Settings")]
	public AudioClip sfxAppear;
	public AudioClip sfxSpin;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	
	//Explosion Properties
	[Header ("Debris Sprites")]
	public Sprite digSprite;
	public Sprite[] debrisSprites = new Sprite[4];
	
	/// <summary>
	/// Draws the weakpoint rectangle from its edges relative to the transform, then the detection
	/// zone at twice detectionRange, so a range of (100, 50) draws a 200 by 100 box.
	/// </summary>
	void OnDrawGizmosSelected ()
	{
		Vector3 start;
		start.z = 0;
		Vector3 end;
		end.z = 0;
		if (hbWeakpoint.visible == true)
		{
			Gizmos.color = new Color (0.75f, 0.0f, 0.0f, 1);
			start.x = transform.position.x + hbWeakpoint.left;
			end.x = transform.position.x + hbWeakpoint.right;
			start.y = transform.position.y + hbWeakpoint.top;
			end.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine (start, end);
			start.x = transform.position.x + hbWeakpoint.left;
			end.x = transform.position.x + hbWeakpoint.right;
			start.y = transform.position.y + hbWeakpoint.bottom;
			end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (start, end);
			start.x = transform.position.x + hbWeakpoint.left;
			end.x = transform.position.x + hbWeakpoint.left;
			start.y = transform.position.y + hbWeakpoint.top;
			end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (start, end);
			start.x = transform.position.x + hbWeakpoint.right;
			end.x = transform.position.x + hbWeakpoint.right;
			start.y = transform.position.y + hbWeakpoint.top;
			end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (start, end);
		}

		Gizmos.color = new Color (1.0f, 1.0f, 1.0f, 1);
		Vector3 centerC;
		centerC.z = 0;
		Vector3 sizeC;
		sizeC.z = 1.0f;
		sizeC.y = detectionRange.y * 2;
		sizeC.x = detectionRange.x * 2;
		centerC.y = transform.position.y + detectionOffset.y;
		centerC.x = transform.position.x + detectionOffset.x;
		Gizmos.DrawWireCube (centerC, sizeC);
	}
	void Start ()
	{
		hbAttack = hbBlock;
		startRotation = angle;
		
		tailSpritePos = new Vector2[tailSprites.Length];
		tailSpriteAngle = new float[tailSprites.Length];
		
		// Replaces the prefab references with copies owned by this enemy; each tail gets its own
		// zOffset of i times 0.01 so their depths differ.
		faceSprite = Instantiate (faceSprite);
		faceSprite.parentObject = this;
		for (int i = 0; i < tailSprites.Length; i++)
		{
			tailSprites[i] = Instantiate (tailSprites[i]);
			tailSprites[i].parentObject = this;
			tailSprites[i].zOffset = i * 0.01f;
		}

		state = new FPObjectState(State_Default);
		spriteRenderer = GetComponent<SpriteRenderer> ();
		
		//Run the start event for the base
		base.Start();
		// Runs after base.Start; the returned ID is also used to find instances elsewhere.
		classID = FPStage.RegisterObjectType (gameObject, this.GetType().Name, 0);
		objectID = classID;
	}
	//Method: Update() - For all object updates, runs on a variable time step
	void Update()
	{
		//Invincibility Decrement
		if (invincibility > 0.0f)
		{
			invincibility -= FPStage.deltaTime;
		}
		//Run the update function of whatever state the object is in
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
		
		// Mirrors the sprite horizontally from the facing direction every frame.
		if (direction == FPDirection.FACING_LEFT)
		{
			scale.x = -1.0f;
		}
		else
		{
			scale.x = 1.0f;
		}
	}
	private void InteractWithObjects ()
	{
		// HIT_WEAK only flashes; KILL breaks the tails off and starts the death fall with 20
		// invincibility; FREEZE sets health to 1, turns off both hitboxes and enters State_Frozen.
		switch (DamageCheck ())
		{
		case FPHitResult.HIT_WEAK:
			//Flash White: You hit me, I'm invincible!
			flashTime = 2.0f;
			break;
		case 3:
			//Blocked; You hit my shield, Ooh!
			FPAudio.PlaySfx(sfxBlock);
			break;
		case FPHitResult.KILL:
			//Hit my weak spot, ouch!
			spriteRenderer.sprite = bladeSprites[0];
			for (int i = 0; i < tailSprites.Length; i++)
			{
				//Tails shouldn't appear attached to the body
				if (tailSprites[i] != null)
				{
					tailSprites[i].detachFromParent = true;
					tailSprites[i].parentObject = null;
					// Each tail inherits half the body velocity plus up to 2 of random scatter per
					// axis.
					tailSprites[i].velocity.x = velocity.x * 0.5f + UnityEngine.Random.Range (-2.0f, 2.0f);
					tailSprites[i].velocity.y = velocity.y * 0.5f + UnityEngine.Random.Range(-2.0f, 2.0f);
					// Clears the slot so this enemy no longer holds the detached tail.
					tailSprites[i] = null;
				}
			}
			
			flashTime = 2.0f;
			FPAudio.PlaySfx(sfxKO);
			
			state = new FPObjectState(State_Death);
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			invincibility = 20.0f;
			break;
		case FPHitResult.FREEZE:
			health = 1.0f;
			hbBlock.enabled = false;
			hbAttack.enabled = false;
			state = new FPObjectState(State_Frozen);
			break;
		}
	}
	private void ShaderUpdate ()
	{
		// While flashTime is above 0, the body and face use material[1]; once it runs out they
		// return to material[0], and the flag stops the swap repeating every frame.
		if (this != null)
		{
			//White Flash
			if (flashTime > 0 && GetComponentInParent<Renderer> () != null)
			{
				flashTime -= FPStage.deltaTime;
				
				if (flashing == false)
				{
					GetComponentInParent<Renderer> ().material = FPResources.material[1];
					faceSprite.GetComponentInParent<Renderer> ().material = FPResources.material[1];
					flashing = true;
				}
			}
			else if (flashing == true && GetComponentInParent<Renderer> () != null)
			{
				GetComponentInParent<Renderer> ().material = FPResources.material[0];
				faceSprite.GetComponentInParent<Renderer> ().material = FPResources.material[0];
				flashing = false;
			}
		}
	}
	private void State_Default ()
	{
		if (genericTimer > 0.0f)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else
		{
			//Check for the player being in the zone
			FPBaseObject obj = null;
			// Tracks the nearest player by horizontal distance; only a player closer than every
			// earlier one is tested against the zone.
			float lastDist = 10000;
			while (FPStage.ForEach(FPPlayer.classID, ref obj) == true)
			{
				float distance = Mathf.Abs(obj.position.x - position.x);
				if (distance < lastDist)
				{
					lastDist = distance;
					if (obj.position.x > position.x + detectionOffset.x - detectionRange.x && obj.position.x < position.x + detectionOffset.x + detectionRange.x &&
					    obj.position.y > position.y + detectionOffset.y - detectionRange.y && obj.position.y < position.y + detectionOffset.y + detectionRange.y)
					{
						genericTimer = 0.0f;
						origin = position;
						// Starts at index 1 because index 0 is reserved for the dig direction.
						currentTargetAngle = 1;
						currentTailSprite = 0;
						// Keeps the enemy updating while it travels away from its spawn point.
						activationMode = FPActivationMode.ALWAYS_ACTIVE;
						state = new FPObjectState(State_Appear);
						FPAudio.PlaySfx(sfxAppear);
					}
				}
			}
		}
		ShaderUpdate ();
	}
	private void State_Appear ()
	{
		float timeMove = 6.0f;
		float rotateSpeed = 5.0f;
		// Turns toward the current target at 5 per unit of deltaTime, clamped so it never
		// overshoots; from 0 to 90 at deltaTime 1 this takes 18 frames.
		if (angle > targetAngle[currentTargetAngle])
		{
			angle = Mathf.Max (angle - rotateSpeed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		}
		else if (angle < targetAngle[currentTargetAngle])
		{
			angle = Mathf.Min (angle + rotateSpeed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		}
		// Advancing at 6 per deltaTime, the timer moves to the next target angle every
		// timeBeforeAngleChange units and stops at the last index; subtracting keeps the
		// remainder.
		angleChangeTimer += FPStage.deltaTime * timeMove;
		if (angleChangeTimer >= timeBeforeAngleChange && currentTargetAngle < targetAngle.Length - 1)
		{
			angleChangeTimer -= timeBeforeAngleChange;
			currentTargetAngle++;
		}
		
		// Position is set before offset grows, so it trails the offset by one frame's step.
		position = new Vector2 (origin.x + offset.x, origin.y + offset.y);
		// Steps 6 times deltaTime along the current angle; at 90 degrees and deltaTime 1, offset
		// grows by (0, 6).
		offset += new Vector2 (Mathf.Cos (Mathf.Deg2Rad * angle) * timeMove * FPStage.deltaTime, Mathf.Sin (Mathf.Deg2Rad * angle) * timeMove * FPStage.deltaTime);
			
		tailSpriteTimer += FPStage.deltaTime * timeMove;
		// Every 26 timer units (about 4.3 deltaTime at rate 6) the next tail slot records the
		// current position and angle; recording stops at index Length minus 2.
		if (tailSpriteTimer >= 26 && currentTailSprite < tailSprites.Length - 1)
		{
			tailSpriteTimer -= 26;
			tailSpritePos[currentTailSprite] = position;
			tailSpriteAngle[currentTailSprite] = angle;
			currentTailSprite++;
		}
		for (int i = 0; i < tailSprites.Length; i++)
		{
			// Keeps each dropped tail at its recorded world spot by setting its offset from the
			// moving body.
			if (tailSpritePos[i].x > 0)
			{
				tailSprites[i].xOffset = tailSpritePos[i].x - position.x;
				tailSprites[i].yOffset = tailSpritePos[i].y - position.y;
				tailSprites[i].transform.rotation = Quaternion.Euler(0, 0, tailSpriteAngle[i]);
			}
		}
		
		//Have the drill dig into the ground
		digTimer += FPStage.deltaTime * timeMove;
		// Only while genericTimer is under 40, a debris piece spawns about every 5 timer units, 16
		// units out toward targetAngle[0] give or take 30 degrees.
		if (genericTimer < 40.0f && digTimer > 5.0f)
		{
			float debrisAngle = (targetAngle[0] + UnityEngine.Random.Range (-30f, 30f));
			Glass debris = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos (Mathf.Deg2Rad * debrisAngle) * 16, position.y + Mathf.Sin (Mathf.Deg2Rad * debrisAngle) * 16);
			debris.velocity.x = Mathf.Cos (Mathf.Deg2Rad * debrisAngle) * UnityEngine.Random.Range (4f, 8f);
			debris.velocity.y = Mathf.Sin (Mathf.Deg2Rad * debrisAngle) * UnityEngine.Random.Range (4f, 8f);
			debris.gravityStrength = -0.7f;
			debris.debrisSprite = digSprite;
			
			digTimer = 0.0f;
		}
		
		genericTimer += FPStage.deltaTime * timeMove;
		// Resets the timer because Spin counts it again from 0.
		if (genericTimer >= duration)
		{
			genericTimer = 0;
			state = new FPObjectState(State_Spin);
			FPAudio.PlaySfx(sfxSpin);
		}
		transform.rotation = Quaternion.Euler(0, 0, angle);
		
		InteractWithObjects ();
		ShaderUpdate ();
	}
	private void State_Spin ()
	{
		// Advances by plain deltaTime here. After 5 the blade sprite and both hitboxes turn on and
		// the body spins at -45 degrees per unit; after 60 it stops, and the path index steps back
		// one.
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 60)
		{
			spriteRenderer.sprite = bladeSprites[0];
			transform.rotation = Quaternion.Euler(0, 0, angle);
			spriteRenderer.sprite = bladeSprites[0];
			hbBlock.enabled = false;
			hbAttack.enabled = false;
			state = new FPObjectState(State_Delay);
			genericTimer = 0;
			
			//Dig the spin animation backwards one step
			currentTargetAngle--;
		}
		else
		{
			if (state == new FPObjectState(State_Spin) && genericTimer > 5.0f)
			{
				spriteRenderer.sprite = bladeSprites[1];
				hbAttack.enabled = true;
				hbBlock.enabled = true;
				transform.rotation = Quaternion.Euler (0, 0, angle + genericTimer * -45.0f);
			}
		}
		
		//Check for player collision
		FPBaseObject obj = null;
		// Hurts each player whose hbTouch overlaps hbAttack; knockback uses the unsigned angle
		// from Vector2.Angle, so a player straight to the right gets (-5, 3).
		while (FPStage.ForEach(FPPlayer.classID, ref obj) == true)
		{
			FPPlayer currPlayer = (FPPlayer)obj;
			if (FPCollision.CheckOOBB (this, hbAttack, obj, currPlayer.hbTouch) == true)
			{
				if (currPlayer.invincibilityTime <= 0.0f)
				{
					currPlayer.hitStun = 4;
					currPlayer.hurtKnockbackX = Mathf.Cos (Mathf.Deg2Rad * Vector2.Angle(Vector2.right, currPlayer.position - position)) * -5.0f;
					currPlayer.hurtKnockbackY = Mathf.Sin (Mathf.Deg2Rad * Vector2.Angle(Vector2.right, currPlayer.position - position)) * -5.0f + 3.0f;
					currPlayer.healthDamage += 0.2f;
					// The spark appears three quarters of the way from the enemy to the player,
					// scattered by up to 20 units.
					FPStage.CreateStageObject(HitSpark.classID, (currPlayer.position.x * 3 + this.position.x) * 0.25f + UnityEngine.Random.Range (-20f, 20f), (currPlayer.position.y * 3 + this.position.y) * 0.25f + UnityEngine.Random.Range (-20f, 20f));
				}
				else
				{
					//Handle shield behavior
					if (currPlayer.state == new FPObjectState(currPlayer.State_Hurt) && currPlayer.invincibilityTime <= 54.0f)
					{
						currPlayer.hitStun = 4;
						currPlayer.hurtKnockbackX = Mathf.Cos (Mathf.Deg2Rad * Vector2.Angle(Vector2.right, currPlayer.position - position)) * -5.0f;
						currPlayer.hurtKnockbackY = Mathf.Sin (Mathf.Deg2Rad * Vector2.Angle(Vector2.right, currPlayer.position - position)) * -5.0f + 3.0f;
						currPlayer.healthDamage += 0.1f;
						currPlayer.invincibilityTime = 0;
						FPStage.CreateStageObject(HitSpark.classID, (currPlayer.position.x * 3 + this.position.x) * 0.25f + UnityEngine.Random.Range (-20f, 20f), (currPlayer.position.y * 3 + this.position.y) * 0.25f + UnityEngine.Random.Range (-20f, 20f));
					}
				}
			}
		}
		
		InteractWithObjects ();
		ShaderUpdate ();
	}
	private void State_Delay ()
	{
		genericTimer += FPStage.deltaTime;
		// Waits 20 units with the hitboxes already off before retreating.
		if (genericTimer > 20)
		{
			genericTimer = 0;
			state = new FPObjectState(State_Retreat);
		}
		
		InteractWithObjects ();
		ShaderUpdate ();
	}
	private void State_Retreat ()
	{
		//Movement Properties
		float timeMove = 12.0f;
		float rotateSpeed = 10.0f;
		//Dig the tail sprites back out, stop when gone
		if (tailSpriteTimer <= 0 && currentTailSprite > 0)
		{
			currentTailSprite--;
			offset = new Vector2 (tailSprites[currentTailSprite].transform.position.x - origin.x, tailSprites[currentTailSprite].transform.position.y - origin.y);
			tailSpriteTimer += 26;
			
			tailSpritePos[currentTailSprite] = new Vector2(0, 0);
			tailSpriteAngle[currentTailSprite] = 0;
			
			tailSprites[currentTailSprite].transform.rotation = Quaternion.Euler(0, 0, 0);
			tailSprites[currentTailSprite].xOffset = 0;
			tailSprites[currentTailSprite].yOffset = 0;
		}
		tailSpriteTimer -= FPStage.deltaTime * timeMove;
		//Move toward the origin
		offset -= new Vector2 (Mathf.Cos (Mathf.Deg2Rad * angle) * timeMove * FPStage.deltaTime, Mathf.Sin (Mathf.Deg2Rad * angle) * timeMove * FPStage.deltaTime);
		position = new Vector2 (origin.x + offset.x, origin.y + offset.y);
		//Path Animation
		if (angleChangeTimer <= 0 && currentTargetAngle > 0)
		{
			angleChangeTimer += timeBeforeAngleChange;
			currentTargetAngle--;
		}
		angleChangeTimer -= FPStage.deltaTime * timeMove;
		if (angle > targetAngle[currentTargetAngle])
		{
			angle = Mathf.Max (angle - rotateSpeed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		}
		else if (angle < targetAngle[currentTargetAngle])
		{
			angle = Mathf.Min (angle + rotateSpeed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		}
		//Set the angles for each tail sprite back out of the ground
		for (int i = 0; i < tailSprites.Length; i++)
		{
			if (tailSpritePos[i].x > 0)
			{
				tailSprites[i].xOffset = tailSpritePos[i].x - position.x;
				tailSprites[i].yOffset = tailSpritePos[i].y - position.y;
				tailSprites[i].transform.rotation = Quaternion.Euler(0, 0, tailSpriteAngle[i]);
			}
		}
		transform.rotation = Quaternion.Euler(0, 0, angle);
		
		//Wait for the childsprites to go away before going back to the ready state
		genericTimer += FPStage.deltaTime * timeMove;
		if (genericTimer >= duration)
		{
			transform.rotation = Quaternion.Euler(0, 0, startRotation);
			angle = startRotation;
			
			// A value of 50 makes Default wait 50 units of deltaTime before detecting again.
			genericTimer = 50;
			tailSpriteTimer = 0;
			angleChangeTimer = 0;
			
			position = origin;
			offset = new Vector2 (0, 0);
			
			// Returns to range-based activation now that the enemy is back at its spawn point.
			activationMode = FPActivationMode.XY_RANGE;
			state = new FPObjectState(State_Default);
		}
		
		InteractWithObjects ();
		ShaderUpdate ();
	}
	private void State_Frozen ()
	{
		// Spawns a front and a back ice block once, when freezeTimer is above 0; the frozen flag
		// stops repeats, and sortingOrder -3 draws the back block behind.
		if (frozen == false)
		{
			//Since there's multiple sprites, we need more than one ice block for this one
			if (freezeTimer > 0)
			{
				iceBlockBack = Instantiate(FPResources.childSprite[1]);
				iceBlockBack.parentObject = this;
				iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -3;
				iceBlock = Instantiate(FPResources.childSprite[0]);
				iceBlock.parentObject = this;
				frozen = true;
			}
		}

		InteractWithObjects ();
		ShaderUpdate ();
	}
	private void State_Death ()
	{
		// Falls with gravity 0.3 per deltaTime and spins by deathSpinSpeed each frame until it
		// touches terrain.
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;
		transform.rotation = Quaternion.Euler(0, 0, angle);
		
		switch (DamageCheck ())
		{
		case FPHitResult.KILL:
			flashTime = 2.0f;
			FPAudio.PlaySfx(sfxKO);
			
			frozen = false;
			break;
		case FPHitResult.FREEZE:
			health = 1.0f;
			state = new FPObjectState(State_Frozen);
			break;
		}
		// Terrain within a radius of 24 ends the fall: the debris sprites are shuffled and
		// spawned, and the enemy explodes and removes itself.
		if (FPCollision.CheckTerrainCircle(this, 24))
		{
			//Create chunks, randomly sorted
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Sprite swap = debrisSprites[i];
				// The integer Range excludes its maximum, so rand lies between i and the last
				// index.
				int rand = UnityEngine.Random.Range (i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[rand];
				debrisSprites[rand] = swap;
			}
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Action_Debris (i);
			}
			
			Destroy (faceSprite.gameObject);
			FPStage.CreateStageObject(Shade.classID, position.x, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			
			FPAudio.PlaySfx(sfxExplode);
		}
		
		ShaderUpdate();
	}
	private void Action_Debris (int sprite)
	{
		Debris spawn = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// With 4 sprites the base speeds are -6, -2, 2 and 6, spreading the pieces evenly, then up
		// to 8 of random drift is added.
		spawn.velocity.x = UnityEngine.Random.Range (-8f, 8f) -8 + (sprite + 0.5f) * (16f/debrisSprites.Length);
		// Pieces thrown sideways fly lower: 0.75 of the horizontal speed is taken from an upward
		// speed of 8 to 20.
		spawn.velocity.y = UnityEngine.Random.Range (8f, 20f) - Mathf.Abs (spawn.velocity.x) * 0.75f;
		spawn.gravityStrength = -0.7f;
		spawn.debrisSprite = debrisSprites[sprite];
		spawn.playSound = true;
	}
}
