/*
 * Drives an enemy that appears and hides on a 180-unit cycle of the stage's shared platform timer,
 * shifted per instance by displayOffset. Update runs a state delegate: State_Default toggles
 * sprite and collider by phase and plays the Hide or Move animations, then checks damage and
 * updates the hit-flash material. A kill starts a ballistic fall that bursts into debris, crystals
 * and an explosion on terrain contact, and a freeze stops the animator and adds an ice block.
 */
using UnityEngine;

public class Saga : FPBaseEnemy
{
	public static int classID;

	[Header("Saga Settings")]
	public float displayOffset;

	private bool hasShot;

	[Header("Sfx Settings")]
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	private float flashTime;
	private bool flashing;

	private Animator animator;
	private SpriteRenderer spriteRenderer;
	private Renderer render;
	private BoxCollider2D boxCollider;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Editor-only outline of the weakpoint box when it is visible.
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
	}

	/// <summary>
	/// Caches the components the states use, then registers after base.Start, storing the ID in
	/// both classID and objectID.
	/// </summary>
	private void Start()
	{
		state = new FPObjectState(State_Default);
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		render = GetComponentInParent<Renderer>();
		boxCollider = GetComponent<BoxCollider2D>();
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}

	private void Update()
	{
		if (invincibility > 0f)
		{
			invincibility -= FPStage.deltaTime;
		}
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	private void InteractWithObjects()
	{
		int damage = DamageCheck();
		if (damage != 0)
		{
			if (damage == FPHitResult.HIT_WEAK)
			{
				flashTime = 2f;
			}
			else if (damage == FPHitResult.KILL)
			{
				flashTime = 2f;
				FPAudio.PlaySfx(sfxKO);
				// A kill switches to the fall and keeps the object always active.
				state = State_Death;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
			}
			else if (damage == FPHitResult.FREEZE)
			{
				health = 1f;
				state = State_Frozen;
				// Freezing also halts the animation by setting the animator speed to 0.
				animator.speed = 0f;
			}
		}
	}

	private void ShaderUpdate ()
	{
		// Applies flash material index 1 once while flashTime counts down and restores index 0
		// once when it ends.
		if (this != null)
		{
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
	private void State_Default()
	{
		// Non-negative sums give 0 to 180; C# % keeps the sign, so a negative sum falls to the
		// hidden branch. Example: timer 200 plus offset 40 gives 60, hidden.
		float phase = (FPStage.platformTimer + displayOffset) % 180f;
		// Above 150, Hide plays, and sprite and collider turn off only once that animation has
		// reached its end.
		if (phase > 150f)
		{
			animator.Play("Hide");
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Hide") && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				spriteRenderer.enabled = false;
				boxCollider.enabled = false;
			}
		}
		else if (phase > 75f)
		{
			// Between 75 and 150 it is shown and solid; Move starts when not in Default or when
			// returning from hidden.
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("Default") == false || spriteRenderer.enabled == false)
			{
				animator.Play("Move");
			}
			spriteRenderer.enabled = true;
			boxCollider.enabled = true;
		}
		else
		{
			// At 75 or below, sprite and collider stay off.
			spriteRenderer.enabled = false;
			boxCollider.enabled = false;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Frozen()
	{
		// The first frozen frame builds one ice block scaled to 0.8 with no offset; the flag stops
		// repeats.
		if (!frozen && freezeTimer > 0f)
		{
			iceBlock = Instantiate(FPResources.childSprite[0]);
			iceBlock.parentObject = this;
			iceBlock.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			iceBlock.yOffset = 0f;
			frozen = true;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Death()
	{
		// Falls under gravity 0.3 per deltaTime; unlike the other states it runs no damage check.
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		// Terrain within radius 24 ends the fall: shuffle debris sprites, spawn one debris each,
		// three crystals and an explosion, then remove this object.
		if (FPCollision.CheckTerrainCircle(this, 24f))
		{
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Sprite sprite = debrisSprites[i];
				int randomIndex = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[randomIndex];
				debrisSprites[randomIndex] = sprite;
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

	private void Action_ReleaseCrystals ()
	{
		// Angles 55, 90 and 125 degrees, speed 5.
		for (float degrees = 55f; degrees <= 125f; degrees += 35f)
		{
			ItemCrystal itemCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			itemCrystal.state = itemCrystal.State_Released;
			itemCrystal.velocity.x = Mathf.Cos(degrees * Mathf.Deg2Rad) * 5f;
			itemCrystal.velocity.y = Mathf.Sin(degrees * Mathf.Deg2Rad) * 5f;
		}
	}

	private void Action_Debris(int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Four sprites give centres -6, -2, 2, 6 plus up to ±8; upward speed drops by 0.75 per
		// unit of |vx|.
		debris.velocity.x = Random.Range(-8f, 8f) - 8f + ((float)sprite + 0.5f) * (16f / (float)debrisSprites.Length);
		debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
	}

	private void Action_PlaySound(AudioClip sfx)
	{
		FPAudio.PlaySfx(sfx);
	}
}
