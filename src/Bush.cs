/*
 * A bush sways and scatters leaves when a player runs through it fast enough. A hit sets a sway
 * strength and resets the phase; each later frame swings the angle on a sine and runs the strength
 * down to zero, and no new hit is taken until it reaches zero.
 */
using System;
using System.Linq;
using UnityEngine;

public class Bush : FPBaseObject {
	public static int classID;

	public FPHitBox hbTouch;

    public Sprite leafSprite;

    public AudioClip sfxBush;

    float angleStart;

    float angleStep;
    float angleIntensity;

    // Use this for initialization
    new void Start ()
	{
        // The placed angle is the rest pose that the sway swings around.
        angleStart = angle;

        base.Start ();

		classID = FPStage.RegisterObjectType (gameObject, GetType ().Name, 0);
		objectID = Bush.classID;
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Mathf.Deg2Rad converts degrees to radians; the sway is a sine wave scaled by
        // angleIntensity, which shrinks over time.
        angle = angleStart + (Mathf.Sin(Mathf.Deg2Rad * angleStep) * -angleIntensity);

        if (angleIntensity <= 0)
        {
            FPBaseObject entity = null;

            while (FPStage.ForEach(FPPlayer.classID, ref entity))
            {
                FPPlayer player = (FPPlayer)entity;

                if (FPCollision.CheckOOBB(this, hbTouch, entity, player.hbTouch))
                {
                    // Only a speed above 2, in either air or ground velocity, sets the bush off.
                    if (Mathf.Abs(player.velocity.x) > 2 || Mathf.Abs(player.groundVel) > 2)
                    {
                        float intensity = Mathf.Max(Mathf.Abs(player.velocity.x), Mathf.Abs(player.groundVel));

                        FPAudio.PlaySfx(sfxBush);
                        // The sway is capped at 20, but the leaf speeds below use the uncapped
                        // value.
                        angleIntensity = Mathf.Min(intensity, 20f);
                        angleStep = 0;

                        int i;

                        FallingLeaf leaf;

                        // Five leaves start at 30, 60, 90, 120 and 150 degrees on a 12-unit circle
                        // 48 above the bush, fanning upward; with intensity 10 the first leaf gets
                        // (cos30 * 7, sin30 * 5.5), about (6.1, 2.75).
                        for (i = 0; i < 5; i++)
                        {
                            leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * (i * 30 + 30)) * 12f), position.y + (Mathf.Sin(Mathf.Deg2Rad * (i * 30 + 30)) * 12f) + 48f);
                            leaf.leafSprite = leafSprite;
                            leaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (i * 30 + 30)) * (2 + (intensity * 0.5f)), Mathf.Sin(Mathf.Deg2Rad * (i * 30 + 30)) * (3 + (intensity * 0.25f)));
                            leaf.duration = UnityEngine.Random.Range(50f, 100f);
                        }
                    }
                }
            }
        }
        else
        {
            // Strength falls by 0.25 per frame unit, so a full sway of 20 lasts 80 units; the
            // phase turns 10 degrees per unit, giving one swing every 36 units.
            angleIntensity = Mathf.Max(angleIntensity - (0.25f * FPStage.deltaTime), 0);
            angleStep += 10f * FPStage.deltaTime;
            if (angleStep >= 360f) angleStep -= 360f;
        }
    }
}
