/*
 * A log tips over to become a platform. State_Default waits for a trigger, State_Fall rotates the
 * log at a growing speed until it reaches endAngle, and State_Ground leaves it resting. Update
 * runs the current state only after the stage has registered its objects, and every frame it sets
 * mustRotate on any player whose ground collider is this log's collider. Unless scriptedFallOnly
 * is set, a grounded player touching hbTouch starts the fall; when it is set, only a
 * ProtoPincerBall can, and that also knocks off the parent tree.
 */
using UnityEngine;

public class FallingLog : FPBaseObject {
    public static int classID;

	public FPObjectState state;

	[Header ("Log Settings")]
	public bool scriptedFallOnly;
    /// <summary>
    /// Added to the rotation speed each frame unit; 0.0375 reaches the cap of 3 after 80 units.
    /// </summary>
    public float fallSpeed = 0.0375f;

	public WireTree parentTree;
	public FPHitBox hbTouch;
	public float endAngle;

	public AudioClip sfxFall;
	public AudioClip sfxSlam;

    /// <summary>
    /// Starts at 0, so a fall begins from rest.
    /// </summary>
    float rotationSpeed;


    Collider2D logCollider;

    /// <summary>
    /// Outlines hbTouch as four lines while it is visible.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 start, end;

        start.z = 0f;
        end.z = 0f;

        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0f, 1f, 0f, 1f);
            start.x = transform.position.x + hbTouch.left;
            end.x = transform.position.x + hbTouch.right;
            start.y = transform.position.y + hbTouch.top;
            end.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + hbTouch.left;
            end.x = transform.position.x + hbTouch.right;
            start.y = transform.position.y + hbTouch.bottom;
            end.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + hbTouch.left;
            end.x = transform.position.x + hbTouch.left;
            start.y = transform.position.y + hbTouch.top;
            end.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + hbTouch.right;
            end.x = transform.position.x + hbTouch.right;
            start.y = transform.position.y + hbTouch.top;
            end.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(start, end);
        }
    }

    // Use this for initialization
    new void Start()
    {
        logCollider = GetComponent<Collider2D>();

        state = State_Default;
        base.Start();

		classID = FPStage.RegisterObjectType (gameObject, GetType ().Name, 0);
		objectID = FallingLog.classID;
    }
	
	// Update is called once per frame
    void Update()
    {
		if (FPStage.objectsRegistered && state != null) {
			state();
		}

        FPBaseObject entity = null;

        while (FPStage.ForEach(FPPlayer.classID, ref entity)) {
            FPPlayer player = (FPPlayer)entity;

            // Comparing colliders finds players standing on the log, whether it is upright or
            // fallen.
            if (player.colliderGround == logCollider) {
                player.mustRotate = true;
			}
        }
    }
	
	void State_Default () {
		FPBaseObject entity = null;

        if (!scriptedFallOnly)
        {
            while (FPStage.ForEach(FPPlayer.classID, ref entity))
            {
                FPPlayer player = (FPPlayer)entity;

                if (FPCollision.CheckOOBB(this, hbTouch, entity, player.hbTouch) && player.onGround)
                {
                    // Retags the log and shrinks its box collider to a 16-high strip at offset 40
                    // before the fall, so the log acts as a platform.
                    tag = "Terrain Platform";

                    BoxCollider2D collider = GetComponent<BoxCollider2D>();

                    collider.offset = new Vector2(collider.offset.x, 40f);
                    collider.size = new Vector2(collider.size.x, 16f);

                    state = State_Fall;
                    // Kept always active so the fall keeps running off screen; State_Fall restores
                    // range activation on landing.
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;

                    FPAudio.PlaySfx(sfxFall);
                }
            }
        }

        entity = null;

        if (scriptedFallOnly)
        {
            while (FPStage.ForEach(ProtoPincerBall.classID, ref entity))
            {
                ProtoPincerBall ball = (ProtoPincerBall)entity;

                if (FPCollision.CheckOOBB(this, hbTouch, entity, ball.hbTouch))
                {
                    // Stuns the ball that knocked the log over.
                    ball.hitStun = 5f;

                    tag = "Terrain Platform";

                    BoxCollider2D collider = GetComponent<BoxCollider2D>();

					if (collider != null) {
	                    collider.offset = new Vector2(collider.offset.x, 40f);
	                    collider.size = new Vector2(collider.size.x, 16f);
					}

                    state = State_Fall;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;

                    FPAudio.PlaySfx(sfxFall);

					// The tree link is optional.
					if (parentTree != null) {
						parentTree.Action_KnockOff ();
					}
                }
            }
        }
	}

	void State_Fall () {
        // The angle moves by the current speed before the speed changes, so the first falling
        // frame does not turn the log.
        angle += rotationSpeed * FPStage.deltaTime;

        // Facing right turns the log toward lower angles, so endAngle must lie below the starting
        // angle; facing left needs it above.
        if (direction == FPDirection.FACING_RIGHT)
        {
            rotationSpeed -= fallSpeed * FPStage.deltaTime;
            if (rotationSpeed < -3f) rotationSpeed = -3f;

            // Stops on the first frame that reaches or passes endAngle and snaps to it, so an
            // overshoot never shows.
            if (angle <= endAngle) {
                angle = endAngle;
                state = State_Ground;
                activationMode = FPActivationMode.XY_RANGE;

                FPAudio.PlaySfx(sfxSlam);
            }
        }
        else
        {
            rotationSpeed += fallSpeed * FPStage.deltaTime;
            if (rotationSpeed > 3f) rotationSpeed = 3f;

            if (angle >= endAngle)
            {
                angle = endAngle;
                state = State_Ground;
                activationMode = FPActivationMode.XY_RANGE;

                FPAudio.PlaySfx(sfxSlam);
            }
        }
	}

    /// <summary>
    /// Empty: a landed log does nothing more, while Update still marks the players standing on it.
    /// </summary>
    void State_Ground () {
		
	}
}
