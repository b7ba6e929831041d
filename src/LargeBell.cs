/*
 * A hanging bell that swings like a damped pendulum and, when hit, releases any crystals or petals
 * it holds. Update first handles the result of DamageCheck, then integrates the swing, then scans
 * for explosions touching hbWeakpoint to kick the bell sideways. Both hit paths release the
 * contents once and replay sfxHit on a dedicated AudioSource created in Start.
 */
using UnityEngine;

public class LargeBell : FPBaseEnemy
{
    public static int classID;

    [Header("Bell Settings")]
    public bool containsCrystals = false;
    public bool containsPetals = false;

    [Header("Sfx Settings")]
    public AudioClip sfxHit;
    [HideInInspector]
    public AudioSource audioChannel;

    /// <summary>
    /// In the editor, draws the outline of hbWeakpoint with four red lines while it is visible.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 lineA;
        lineA.z = 0;
        Vector3 lineB;
        lineB.z = 0;

        if (hbWeakpoint.visible == true)
        {
            Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);

            lineA.x = transform.position.x + hbWeakpoint.left;
            lineB.x = transform.position.x + hbWeakpoint.right;
            lineA.y = transform.position.y + hbWeakpoint.top;
            lineB.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(lineA, lineB);

            lineA.x = transform.position.x + hbWeakpoint.left;
            lineB.x = transform.position.x + hbWeakpoint.right;
            lineA.y = transform.position.y + hbWeakpoint.bottom;
            lineB.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineA, lineB);

            lineA.x = transform.position.x + hbWeakpoint.left;
            lineB.x = transform.position.x + hbWeakpoint.left;
            lineA.y = transform.position.y + hbWeakpoint.top;
            lineB.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineA, lineB);

            lineA.x = transform.position.x + hbWeakpoint.right;
            lineB.x = transform.position.x + hbWeakpoint.right;
            lineA.y = transform.position.y + hbWeakpoint.top;
            lineB.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineA, lineB);
        }
    }

    void Start()
    {
        // A child object holds the bell's own AudioSource, so Stop can cut off an earlier hit
        // sound before PlayOneShot replays it.
        GameObject audioObject = new GameObject("BellAudioSource");
        audioObject.transform.parent = gameObject.transform;
        audioChannel = audioObject.AddComponent<AudioSource>();

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
        objectID = classID;
    }

    void Update()
    {
        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }

		health = 0;
		
        switch (DamageCheck())
        {
            case FPHitResult.KILL:
                {
                    if (containsCrystals == true)
                    {
                        Action_ReleaseCrystals();
                        containsCrystals = false;
                    }

                    if (containsPetals == true)
                    {
                        Action_ReleasePetals();
                        containsPetals = false;
                    }

                    audioChannel.Stop();
                    audioChannel.PlayOneShot(sfxHit);

                    break;
                }
            default:
                {
                    break;
                }
        }

        // angle integrates velocity.x scaled by 0.3, and velocity.x is pushed by 0.3 per unit of
        // deltaTime toward the side opposite the angle, so the bell swings back through zero.
        angle += velocity.x * 0.3f * FPStage.deltaTime;

        if (angle > 0)
        {
            velocity.x -= 0.3f * FPStage.deltaTime;
        }
        else if (angle < 0)
        {
            velocity.x += 0.3f * FPStage.deltaTime;
        }

        // Beyond +60 or -60, outward velocity is dropped so the swing turns back there.
        if (angle > 60f && velocity.x > 0 || angle < -60f && velocity.x < 0)
        {
            velocity.x = 0;
        }

        // Damping removes 2% of the speed each frame; once angle is within 1 of zero and the speed
        // is below 1, the bell snaps to rest.
        velocity.x *= 0.98f;

        if (angle > -1 && angle < 1 && Mathf.Abs(velocity.x) < 1f)
        {
            velocity.x = 0;
            angle = 0;
        }

        FPBaseObject explosion = null;
        // The invincibility of 20 set after a blast stops the same explosion from kicking the bell
        // again on later frames.
        if (invincibility <= 0)
        {
            while (FPStage.ForEach(Explosion.classID, ref explosion))
            {
                Explosion e = (Explosion)explosion;

                if (FPCollision.CheckOOBB(this, hbWeakpoint, explosion, e.hbTouch) == true)
                {
                    velocity.y = 4.5f;
                    // Random.Range(0, 2) on ints yields 0 or 1, so the kick is -6 or +6.
                    velocity.x = Random.Range(0, 2) * 12 - 6;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;

                    if (containsCrystals == true)
                    {
                        Action_ReleaseCrystals();
                        containsCrystals = false;
                    }

                    if (containsPetals == true)
                    {
                        Action_ReleasePetals();
                        containsPetals = false;
                    }

                    audioChannel.Stop();
                    audioChannel.PlayOneShot(sfxHit);

                    invincibility = 20f;
                }
            }
        }

        // The volume follows the saved sfx setting every frame.
        audioChannel.volume = FPSaveManager.volumeSfx;
    }


    void Action_ReleaseCrystals()
    {
        // Creates three items at 235, 270 and 305 degrees with speed 5, spawned 120 below the
        // bell; 235 gives roughly (-2.87, -4.10) and 270 gives (0, -5).
        for (float i = 235; i <= 305; i += 35)
        {
            ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y - 120);
            crystal.state = crystal.State_Released;
            crystal.velocity.x = Mathf.Cos(i * Mathf.Deg2Rad) * 5;
            crystal.velocity.y = Mathf.Sin(i * Mathf.Deg2Rad) * 5;
        }
    }

    void Action_ReleasePetals()
    {
        // Uses the same three-way spread as Action_ReleaseCrystals but creates petals.
        for (float i = 235; i <= 305; i += 35)
        {
            ItemPetal petal = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, position.x, position.y - 120);
            petal.state = petal.State_Released;
            petal.velocity.x = Mathf.Cos(i * Mathf.Deg2Rad) * 5;
            petal.velocity.y = Mathf.Sin(i * Mathf.Deg2Rad) * 5;
        }
    }
}
