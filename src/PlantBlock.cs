/*
 * A leafy block enemy breaks into debris and leaves, and it can drop once when its fall trigger
 * fires. Update counts down invincibility, runs the current state, flips the sprite to its facing,
 * and then runs FallCheck every frame in any state. State_Default waits for damage or a LineCutter
 * hit, State_Death spawns all effects in a single frame and hides the block, and State_Inactive
 * brings it back when respawnEnabled is set. The fall follows the trigger's active flag and lands
 * at startY + fallDistance, breaking the block if a player is at its weakpoint then.
 */
using UnityEngine;

public class PlantBlock : FPBaseEnemy {

	public static int classID;

	// Local

	public bool respawnEnabled;

	/// <summary>
	/// Set once the block has gone well off screen; respawn waits for this flag.
	/// </summary>
	bool readyToReset;

	public PlantBlockFallTrigger fallTrigger;
	public float fallDistance;
	bool isFalling;
	/// <summary>
	/// Height at Start; FallCheck begins a fall only while the block is exactly at this height, and
	/// respawn does not move it back, so a landed block does not fall again.
	/// </summary>
	float startY;

	/// <summary>
	/// Vertical speed of the fall in units per frame, negative downward.
	/// </summary>
	float accel;

	// Sounds

	[Header ("Sfx Settings")]
	public AudioClip sfxHit;

	// Particles

	public Sprite leafSprite;

	// Sprites

	[Header ("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	void OnDrawGizmosSelected() {
		Vector3 start, end;

		start.z = 0f;
		end.z = 0f;

		if (hbWeakpoint.visible) {
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1f);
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
	}

	/// <summary>
	/// Previews the landing spot as a box the size of the collider.
	/// </summary>
	void OnDrawGizmos() {
		if (fallDistance != 0f)
		{
            BoxCollider2D collider = GetComponent<BoxCollider2D>();
			Gizmos.color = new Color(0.75f, 0.5f, 0, 1);
			Gizmos.DrawWireCube(transform.position + new Vector3(0, fallDistance, 0), new Vector3(collider.size.x, collider.size.y, 0));
		}
	}

	// Use this for initialization
	new void Start () {
		startY = transform.position.y;

		state = State_Default;
		base.Start ();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = PlantBlock.classID;
	}

	// Update is called once per frame
	void Update () {
		if (invincibility > 0) invincibility -= FPStage.deltaTime;

		if (FPStage.objectsRegistered && state != null){
			state();
		}

		if (direction == FPDirection.FACING_LEFT)
			scale.x = -1f;
		else
			scale.x = 1f;

		FallCheck ();
	}

	void InteractWithObjects () {
		// HIT_WEAK gets no reaction; only KILL breaks the block.
		switch (DamageCheck()) {
			case FPHitResult.HIT_WEAK:
				break;
			case FPHitResult.KILL:
				FPAudio.PlayStaticSfx(sfxHit);

				state = State_Death;

				break;
		}
	}

	void State_Default () {
		// Skips the cutter scan when no LineCutter type is registered on the stage.
		if (FPStage.FindObjectType ("LineCutter") > -1) {
			FPBaseObject entity = null;

			while (FPStage.ForEach(LineCutter.classID, ref entity)) {
				LineCutter cutter = (LineCutter)entity;

				if (FPCollision.CheckOOBB(this, hbWeakpoint, entity, cutter.hbAttack)) {
					FPAudio.PlayStaticSfx(sfxHit);

					state = State_Death;
				}
			}
		}

		InteractWithObjects ();
	}

	void State_Death () {
		int i;

		// Sprite Shuffle: Unique Sprite Order for Debris

		Sprite savedSprite;
		int targetSlot;

		// Fisher-Yates shuffle: slot i swaps with a random slot from i to the end, since the int
		// overload of Random.Range excludes its top value, so each debris piece gets a different
		// sprite in a fresh order.
		for (i = 0; i < debrisSprites.Length; i++) {
			savedSprite = debrisSprites[i];
			targetSlot = UnityEngine.Random.Range (i, debrisSprites.Length);
			debrisSprites[i] = debrisSprites[targetSlot];
			debrisSprites[targetSlot] = savedSprite;
		}

		// Create Debris

		for (i = 0; i < debrisSprites.Length; i++) {
			Action_Debris (i);
		}

		// Sixteen leaves at 22.5 + 45i degrees circle the eight directions twice, and their speed
		// of 2 + 0.25i grows from 2 to 5.75, so the second ring flies further.
		for (i = 0; i < 16; i++)
		{
			FallingLeaf leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * (i * 45 + 22.5f)) * 12f), position.y + (Mathf.Sin(Mathf.Deg2Rad * (i * 45 + 22.5f)) * 12f));
			leaf.leafSprite = leafSprite;
			leaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2 + (i * 0.25f)), Mathf.Sin(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2 + (i * 0.25f)));
			leaf.duration = UnityEngine.Random.Range(50f, 100f);
		}

		// Impact Particle

		FPStage.CreateStageObject (SmokeBlast.classID, position.x, position.y);

		// Prepare to reset

		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.1f);
		// With z pushed back, the collider off, the sprite dimmed and updates always active,
		// State_Inactive keeps checking the camera even while the block is off screen.
		GetComponent<BoxCollider2D>().enabled = false;
		GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.35f, 0.35f, 1);
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		state = State_Inactive;
	}

	void State_Inactive () {
		if (respawnEnabled)
		{
			float screenLeft = FPCamera.stageCamera.left;
			float screenRight = FPCamera.stageCamera.right;
			float screenTop = FPCamera.stageCamera.top;
			float screenBottom = FPCamera.stageCamera.bottom;

			// Out of view means beyond activationRange plus 100 on any side of the camera; the
			// block resets on the first frame back inside that margin after being outside it.
			if ((position.x < screenLeft - activationRange.x - 100) || (position.x > screenRight + activationRange.x + 100) || (position.y > screenTop + activationRange.y + 100) || (position.y < screenBottom - activationRange.y - 100))
			{
				readyToReset = true;
			}
			else if (readyToReset)
			{
				readyToReset = false;
				activationMode = FPActivationMode.XY_RANGE;

				GetComponent<BoxCollider2D>().enabled = true;
				GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);

				// Health returns to 1, and z moves forward by the 0.1 taken off in State_Death.
				health = 1;

				transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
				state = State_Default;
			}
		}
	}

	void Action_Debris(int sprite)
	{
		Glass newDebris = (Glass)FPStage.CreateStageObject(Glass.classID, position.x, position.y);
		// Spreads pieces by index across -8..8 and adds noise; with four sprites, piece 0 centres
		// on -6 and piece 3 on 6, each plus or minus 8.
		newDebris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + ((sprite + 0.5f) * (16f / (float)debrisSprites.Length));
		// Upward speed drops by 0.75 of the horizontal speed, so wide pieces fly lower.
		newDebris.velocity.y = UnityEngine.Random.Range(8f, 20f) - (Mathf.Abs(newDebris.velocity.x) * 0.75f);
		newDebris.gravityStrength = -0.7f;
		newDebris.debrisSprite = debrisSprites[sprite];
	}

	void FallCheck()
	{
		if (!isFalling)
		{
			// Starts only from the start height with a trigger assigned and active; the collider
			// stays off and the block stays always active for the whole fall.
			if (position.y == startY && fallTrigger != null && fallTrigger.active)
			{
				isFalling = true;
				GetComponent<BoxCollider2D>().enabled = false;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
			}
		}
		else
		{
			// A fallDistance of zero or more leaves the block where it is.
			if (fallDistance < 0 && position.y > startY + fallDistance)
			{
				// Accel grows by 0.3 per frame unit up to the limit of -15, which it reaches after
				// 50 units.
				accel -= 0.3f * FPStage.deltaTime;

				if (accel < -15)
				{
					accel = -15;
				}

				// Clamped so the block never passes its landing height.
				position.y = Mathf.Max(position.y + accel, startY + fallDistance);

				if (position.y <= startY + fallDistance)
				{
					accel = 0;

					FPBaseObject entity;
					FallingLeaf leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x, position.y - 12);

					// A random float index picks the leaf direction and speed, using the same
					// formula as the death leaves.
					float i = UnityEngine.Random.Range (0f, 16f);

					leaf.leafSprite = leafSprite;
					leaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2 + (i * 0.25f)), Mathf.Sin(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2 + (i * 0.25f)));
					leaf.duration = UnityEngine.Random.Range(50f, 100f);

					isFalling = false;

					// The collider and range activation come back at landing only if the block was
					// not destroyed while falling.
					if (state != State_Death && state != State_Inactive)
					{
						GetComponent<BoxCollider2D>().enabled = true;
						activationMode = FPActivationMode.XY_RANGE;
					}

					entity = null;

					while (FPStage.ForEach(FPPlayer.classID, ref entity))
					{
						FPPlayer player = (FPPlayer)entity;

						// A player at the weakpoint on landing breaks the block.
						if (FPCollision.CheckOOBB(this, hbWeakpoint, entity, player.hbTouch))
						{
							FPAudio.PlaySfx(sfxHit);

							state = State_Death;

							GetComponent<BoxCollider2D>().enabled = false;
						}
					}
				}
			}
		}
	}
}
