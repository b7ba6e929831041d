/*
 * Bonus tag tied to a player, which later converts into a crystal. While the player's bonus bar
 * runs, the tag holds its place and converts at once if bonusTags exceeds the cap. Once the bar
 * empties, it waits a delay that scales with the tag count, then slides to the player. Converting
 * decrements bonusTags, adds a crystal and drains energy. It then switches to State_Collected,
 * where the bit spins out and ends in a sparkle.
 */
using UnityEngine;

public class SpeedGateTag : FPBaseObject
{

    public static int classID;
    public int tagLimitPerPlayer = 100;
    private FPObjectState state;
    private float spinAngle;
    private float spinVelocity;
    private float spinTimer;
    private Animator animator;

    public AudioClip sfxTag;
    public AudioClip sfxCrystalGet;

    [HideInInspector]
    public FPPlayer parentObject;
    [HideInInspector]
    public SpriteRenderer spriteRenderer;
    [HideInInspector]
    public float returnDelay;
    private float returnThreshold;
    private Vector2 start;
    private float genericTimer;
    private bool isReturning;

    void Start()
    {
        state = State_Default;
        animator = GetComponent<Animator>();
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 128);
        objectID = classID;
        spriteRenderer = GetComponent<SpriteRenderer>();
    }
    public override void ObjectCreated()
    {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        // RoundToInt of 0 to 40, times 90, is always a multiple of 90, so the tag takes one of
        // four orientations.
        transform.rotation = Quaternion.Euler(0, 0, Mathf.RoundToInt(Random.Range(0f, 40f)) * 90);
        isReturning = false;
        genericTimer = 0;
        returnDelay = 0;
        state = State_Default;
        FPAudio.PlaySfx(sfxTag);
    }
    void Update()
    {

        if (state != null)
        {
            state();
        }
    }

    private void State_Default()
    {

        if (parentObject == null)
        {
            FPStage.DestroyStageObject(this);
        }
        else if (!isReturning)
        {

            start.x = transform.position.x;
            start.y = transform.position.y;
            // Recomputed every frame until returning starts, so the wait uses the tag count at
            // that moment; 10 tags give 20 units.
            returnThreshold =parentObject.bonusTags * 2;


            if (parentObject.bonusBarTimer <= 0)
            {
                isReturning = true;
            }

            // ObjectCreated zeroes returnDelay, and it only grows after returning starts, so here
            // the cap is tagLimitPerPlayer unless the delay was set from outside.
            if (parentObject.bonusTags  > (returnDelay * 0.5f) + tagLimitPerPlayer)
            {
                parentObject.bonusTags -= 1;
                AddCrystal();
                parentObject.energy -= parentObject.energyRecoverRate * 5;
            }
        }
        else if (returnDelay < returnThreshold)
        {
            returnDelay += FPStage.deltaTime;
        }
        else
        {
            // Linear blend from the recorded start toward the player's current position at 0.1 per
            // unit, so the slide takes about 10 units.
            genericTimer += FPStage.deltaTime *0.1f;
            position.x = ((start.x * (1 - genericTimer)) + parentObject.position.x * genericTimer);
            position.y = ((start.y * (1 - genericTimer)) + parentObject.position.y * genericTimer);

            if(genericTimer >= 1)
            {
                parentObject.bonusTags -= 1;
                AddCrystal();
                parentObject.energy -= parentObject.energyRecoverRate * 5;
            }

        }

    }

    /// <summary>
    /// Speed starts at 8 and drops 0.075 per unit, while the angle turns 24 degrees per unit. Over
    /// the 15-unit spinTimer the bit traces one full loop as its speed falls to about 6.9.
    /// </summary>
    private void State_Collected()
    {
        velocity.x = (Mathf.Sin(spinAngle * Mathf.Deg2Rad) * spinVelocity);
        velocity.y = (Mathf.Cos(spinAngle * Mathf.Deg2Rad) * -spinVelocity);

        if (spinVelocity > 0)
        {
            spinVelocity -= 0.075f * FPStage.deltaTime;
        }

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        spinAngle += 24 * FPStage.deltaTime;

        spinTimer -= FPStage.deltaTime;

        if (spinTimer <= 0)
        {
            FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);

            FPStage.DestroyStageObject(this);

        }
    }

    void AddCrystal()
    {
        position.x = parentObject.position.x + Random.Range(-16f, 16f);
        position.y = parentObject.position.y + Random.Range(-16f, 16f);
        FPSaveManager.AddCrystal(parentObject);
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        spinTimer = 15;
        spinAngle = Random.Range(0f, 180f);
        spinVelocity = 8;
        animator.Play("CrystalBit");
        FPAudio.PlaySfx(sfxCrystalGet);
        state = State_Collected;

    }
}
