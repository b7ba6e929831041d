/*
 * Rotates a bridge between its starting angle and that angle plus angleChange, switching target
 * each time the linked lever's bar drops below its rest height. Update detects the pull, eases the
 * angle toward the target with growing speed and plays move and stop sounds. After it stops, an
 * invincibility countdown drives a material flash through ShaderUpdate.
 */
using UnityEngine;

public class Drawbridge : FPBaseObject
{
	public static int classID;
	
	[Header("Drawbridge Settings")]

	public DrawbridgeLever parentLever = null;
	public float angleChange;
    public AudioClip sfxMove;
    public AudioClip sfxStop;

	/// <summary>
	/// Stays set while the lever bar is held down, so one pull switches the target only once; it
	/// clears when the bar is back at startY.
	/// </summary>
	private bool trigger = false;
    private float startAngle;
    private float targetAngle;
    private float accel = 0;
    private float sfxTimer = 0;

    private float flashTime = 0;
    private bool flashing;

    private float invincibility = 0f;


	void Start ()
	{
		startAngle = angle;
        targetAngle = angle;
        base.Start();
		
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}

    void ShaderUpdate()
    {
        if (invincibility > 0f)
        {
            invincibility -= FPStage.deltaTime;
        }

        if (this != null)
        {
            if (flashTime > 0f)
            {
                flashTime -= FPStage.deltaTime;
                if (flashing == false)
                {
                    GetComponentInParent<Renderer>().material = Resources.Load<Material>("MatLowFlash");
                    flashing = true;
                }
            }
            else if (flashing == true)
            {
                GetComponentInParent<Renderer>().material = FPResources.material[0];
                flashing = false;
            }
        }
    }
	
	void Update ()
	{
		if (parentLever != null)
		{
			if (trigger == false && parentLever.position.y < parentLever.startY)
			{
				trigger = true;
				
				if (targetAngle == startAngle)
					targetAngle = startAngle + angleChange;
				else
					targetAngle = startAngle;
			}
			else if (trigger == true && parentLever.position.y >= parentLever.startY)
			{
				trigger = false;
			}
		}
		
		// accel grows by 0.2 per unit of deltaTime and is the step taken each frame, so at
		// deltaTime 1 the angle moves 0.2, then 0.4, then 0.6, clamped so it never passes
		// targetAngle.
		if (angle > targetAngle)
		{
			accel += FPStage.deltaTime * 0.2f;
			angle = Mathf.Max(angle - accel, targetAngle);

            sfxTimer += FPStage.deltaTime;
            if (sfxTimer > 8f)
            {
                sfxTimer -= 8f;

                FPAudio.PlaySfx(sfxMove);
            }
		}
		else if (angle < targetAngle)
		{
			accel += FPStage.deltaTime * 0.2f;
			angle = Mathf.Min(angle + accel, targetAngle);

            sfxTimer += FPStage.deltaTime;
            if (sfxTimer > 8f)
            {
                sfxTimer -= 8f;

                FPAudio.PlaySfx(sfxMove);
            }
		}
        else if (accel > 0f)
        {
            accel = 0f;

            FPAudio.PlaySfx(sfxStop);

            invincibility = 8f;
            flashing = false;
        }

        // Counting down from 8, Repeat(x, 4) is below 1 at exactly 8 and for x in [4, 5) and [0,
        // 1), giving short flash bursts that each last 2 units past the window.
        if (invincibility > 0f && Mathf.Repeat(invincibility, 4f) < 1)
        {
            flashTime = 2f;
        }

        ShaderUpdate();
	}
}
