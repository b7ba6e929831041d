/*
 * Controls one link of the Cocoon's chain. The link repositions itself every frame from the
 * parent's pivot, swing phase and intensity, using its segmentID as its distance down the chain.
 * The link takes damage on its own, and when killed it shows a broken sprite and stops taking hits
 * but keeps following the swing. Once the parent sets releaseChildObjects, the link takes a share
 * of the parent's velocity, drops the reference, and falls on the next frame until it explodes on
 * terrain.
 */
using UnityEngine;

public class CocoonSegment : FPBaseEnemy
{
	public static int classID;

	[HideInInspector]
	public Cocoon parentObject;

	[HideInInspector]
	public int segmentID;

	private float offsetX;

	private float offsetY;

	private float flashTime;

	private bool flashing;

	[Header("Sfx Settings")]
	public AudioClip sfxHit;

	public AudioClip sfxKO;

	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite destroyedSprite;

	private SpriteRenderer spriteRenderer;

	public Sprite[] debrisSprites = new Sprite[4];

	private void Start()
	{
		state = State_Default;
		spriteRenderer = GetComponent<SpriteRenderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, FPCollider.COL_TYPE.ENEMY);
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
		switch (DamageCheck())
		{
		case FPHitResult.HIT_WEAK:
			flashTime = 2f;
			FPAudio.PlaySfx(sfxHit);
			break;
		// A dead link switches to State_Deactivated. It still tracks the parent but skips
		// DamageCheck, and its health at or below 0 is what Cocoon.SegmentCheck counts.
		case FPHitResult.KILL:
			flashTime = 2f;
			FPAudio.PlaySfx(sfxKO);
			spriteRenderer.sprite = destroyedSprite;
			FPStage.CreateStageObject(SmokeBlast.classID, transform.position.x, transform.position.y);
			state = State_Deactivated;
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
					GetComponentInParent<Renderer>().material = FPResources.material[1];
					flashing = true;
				}
			}
			else if (flashing && (bool)GetComponentInParent<Renderer>())
			{
				GetComponentInParent<Renderer>().material = FPResources.material[0];
				flashing = false;
			}
		}
	}

	/// <summary>
	/// Uses Cocoon's pendulum formula with segmentID in place of the segment count. Segment 0 sits
	/// on the pivot, and each later link hangs 28 units further out and lags 15° more in phase.
	/// </summary>
	private void CheckParent()
	{
		if (parentObject != null)
		{
			position.x = parentObject.startX + Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad * (parentObject.swingOffset - segmentID * 15)) * Mathf.Deg2Rad * parentObject.swingIntensity) * segmentID * 28;
			position.y = parentObject.startY - Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad * (parentObject.swingOffset - segmentID * 15)) * Mathf.Deg2Rad * parentObject.swingIntensity) * segmentID * 28;
		}
		// The released velocity scales with position in the chain. For example, with a parent
		// velocity x of 5, segment 3 gets 3 and segment 0 gets 0.
		if (parentObject != null && parentObject.releaseChildObjects)
		{
			velocity.x = parentObject.velocity.x * segmentID * 0.2f;
			velocity.y = parentObject.velocity.y * segmentID * 0.2f;
			parentObject = null;
		}
        else if (parentObject == null)
        {
            health = 0;
            state = State_Death;
        }
	}

	private void State_Default()
	{
		CheckParent();
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Deactivated()
	{
		CheckParent();
		ShaderUpdate();
	}

	private void State_Death()
	{
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;
		if (FPCollision.CheckTerrainCircle(this, 24f))
		{
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Action_Debris(i);
			}
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}
		ShaderUpdate();
	}

	private void Action_Debris(int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		debris.velocity.x = Random.Range(-6f, 6f);
		// Later sprites fly higher: index 2 gets an upward speed of 10 to 12 against 4 to 6 for
		// index 0.
		debris.velocity.y = Random.Range(4f, 6f) + sprite * 3;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
	}
}
