/*
 * A zone sets its public active flag once any player or ProtoPincerBall is strictly inside a box
 * of half-size range around its placed point, and PlantBlock reads that flag to start falling.
 * Once active, it stays active, and for the next 60 frame units it keeps the camera's screen shake
 * at 10 or more.
 */
using System.Linq;
using UnityEngine;

public class PlantBlockFallTrigger : FPBaseObject {
    public static int classID;

	// Trigger Settings

	[Header ("Trigger Settings")]
	public Vector2 range;

	public AudioClip sfxTrigger;

	[HideInInspector]
	public bool active;

	float shakeTimer;
	float edgeLeft, edgeRight, edgeTop, edgeBottom;

    // Debug

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0, 0.5f);
		Gizmos.DrawCube (transform.position, new Vector3 (48, 48, 1));
		Gizmos.color = new Color (0, 1, 0, 0.5f);
        Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2f, range.y * 2f, 1));
    }

	// Use this for initialization
	new void Start()
	{
		// The edges are fixed at Start, so moving the object later does not move the zone.
		edgeLeft = transform.position.x - range.x;
		edgeRight = transform.position.x + range.x;
		edgeBottom = transform.position.y - range.y;
		edgeTop = transform.position.y + range.y;

        base.Start();

		classID = FPStage.RegisterObjectType (gameObject, GetType ().Name, 0);
		objectID = PlantBlockFallTrigger.classID;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (!active)
		{
			FPBaseObject entity = null;

			// Player

			entity = null;

			while (FPStage.ForEach(FPPlayer.classID, ref entity))
			{
				FPPlayer thisPlayer = (FPPlayer)entity;

				if (thisPlayer.position.x > edgeLeft && thisPlayer.position.x < edgeRight && thisPlayer.position.y > edgeBottom && thisPlayer.position.y < edgeTop)
				{
					active = true;
					shakeTimer = 60f;

					FPAudio.PlaySfx(sfxTrigger);
				}
			}

			// Pincer Ball

			entity = null;

			while (FPStage.ForEach(ProtoPincerBall.classID, ref entity))
			{
				ProtoPincerBall ball = (ProtoPincerBall)entity;

				if (ball.position.x > edgeLeft && ball.position.x < edgeRight && ball.position.y > edgeBottom && ball.position.y < edgeTop)
				{
					active = true;
					shakeTimer = 60f;

					FPAudio.PlaySfx(sfxTrigger);
				}
			}
		}
		else if (shakeTimer > 0)
		{
			shakeTimer -= FPStage.deltaTime;
			// Raises the shake to 10 without lowering a stronger shake that is already set.
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		}
	}
}
