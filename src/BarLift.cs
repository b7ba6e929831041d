/*
 * A hanging bar moves along a straight path: a player who falls onto it is caught in the hanging
 * state, and their weight pushes the bar from its start point toward start plus endPoint, while an
 * empty bar drifts back. Update first places the bar from its path fraction. It then scans every
 * player to catch, pin or edge-clamp them. Last, it decays the lift and hands the bar's motion to
 * a player who let go. A player must stay hanging each frame for BarWeight to keep pushing the
 * lift outward.
 */
using System.Linq;
using UnityEngine;

public class BarLift : FPBaseObject {
    public static int classID;

	public FPObjectState state;

    [Header("Lift Settings")]
    public FPChildSprite wheel;
    /// <summary>
    /// Offset from the start point, not a world position; the far end is startPoint + endPoint.
    /// </summary>
    public Vector2 endPoint;
    /// <summary>
    /// Cap on accel, the per-frame change of the path fraction; 0.01 needs at least 100 frame units
    /// at full speed to cross the whole path.
    /// </summary>
    public float liftSpeed;

    [Header("Bar Settings")]
    public FPHitBox barDimensions;
    /// <summary>
    /// Built in Start as 20-wide, 16-tall boxes at each end of the bar, and tested only when
    /// allowSliding is true.
    /// </summary>
    FPHitBox barEdgeLeft;
    FPHitBox barEdgeRight;
    public bool allowSliding;
    public AudioClip sfxBar;

    private Vector2 startPoint;

    /// <summary>
    /// Last player pinned while hanging; they are given the bar's motion once they leave the
    /// hanging state.
    /// </summary>
    FPPlayer targetPlayer;

    float accel;
    /// <summary>
    /// Path fraction, 0 at startPoint and 1 at the far end.
    /// </summary>
    float currentPos;

    /// <summary>
    /// The bar's displacement over the current frame.
    /// </summary>
    Vector2 relativeSpeed;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0.75f, 0.5f);
        Gizmos.DrawCube(new Vector3(((barDimensions.right + barDimensions.left) * 0.5f) + transform.position.x, ((barDimensions.top + barDimensions.bottom) * 0.5f) + transform.position.y, transform.position.z), new Vector3(barDimensions.right - barDimensions.left, barDimensions.top - barDimensions.bottom, 1));
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 1, 1);
        Gizmos.DrawWireSphere(new Vector3(transform.position.x + endPoint.x, transform.position.y + endPoint.y, transform.position.z), 3f);
    }

    // Use this for initialization
    new void Start () {
        // The edge boxes are derived from barDimensions, so the bar size must be set before Start
        // runs.
        barEdgeLeft.bottom = -8f;
        barEdgeLeft.top = 8f;
        barEdgeLeft.right = barDimensions.left + 20f;
        barEdgeLeft.left = barDimensions.left;
        barEdgeLeft.enabled = true;

        barEdgeRight.bottom = -8f;
        barEdgeRight.top = 8f;
        barEdgeRight.right = barDimensions.right;
        barEdgeRight.left = barDimensions.right - 20f;
        barEdgeRight.enabled = true;

        barDimensions.enabled = true;

        wheel.parentObject = this;

        startPoint.x = transform.position.x;
        startPoint.y = transform.position.y;

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = BarLift.classID;
    }
	
	// Update is called once per frame
    void Update () {
        // Advanced and clamped to 0..1, so the bar stops at either end.
        currentPos = Mathf.Min(Mathf.Max(currentPos + (accel * FPStage.deltaTime), 0), 1);

        relativeSpeed = position;

        // Linear interpolation; startPoint.y 100, endPoint.y -60 and currentPos 0.25 give 100 *
        // 0.75 + 40 * 0.25 = 85.
        position.x = (startPoint.x * (1 - currentPos)) + ((startPoint.x + endPoint.x) * (currentPos));
        position.y = (startPoint.y * (1 - currentPos)) + ((startPoint.y + endPoint.y) * (currentPos));

        // The previous position is subtracted from the new one; moving from y 85 to y 83 gives (0,
        // -2).
        relativeSpeed = -(relativeSpeed - position); 

        // Turns the wheel 2 degrees per unit of horizontal travel; x 200 gives 400 % 360 = 40 and
        // an angle of 320.
        wheel.angle = 360f - (position.x * 2 % 360);

        FPBaseObject entity = null;
        FPPlayer player = null;

        while (FPStage.ForEach(FPPlayer.classID, ref entity))
        {
            player = (FPPlayer)entity;

            if (FPCollision.CheckAABB(this, barDimensions, entity, player.hbTouch))
            {
                if (player.state != player.State_Hurt && player.state != player.State_KO && player.barTimer <= 0)
                {
                    float playerY;

                    // Lowers the compared height by 12 for Milla and by 8 for switched animators,
                    // so these characters are caught at a different point than the rest.
                    if (player.characterID == FPCharacterID.MILLA)
                        playerY = player.position.y - 12;
                    else if (player.hasSwitchedAnimators)
                        playerY = player.position.y - 8;
                    else
                        playerY = player.position.y;

                    // Only a player moving downward whose adjusted height is at or below the bar
                    // top, less the top of their touch box, is caught.
                    if (player.velocity.y < 0f && playerY <= position.y + barDimensions.top - player.hbTouch.top)
                    {
                        player.position.y = position.y + barDimensions.top - 8f - player.hbTouch.top;

                        // Without sliding, both edge flags are set and the player is centred on
                        // the bar.
                        if (!allowSliding)
                        {
                            player.hangingLeftEdge = true;
                            player.hangingRightEdge = true;
                            player.position.x = position.x;
                        }
                        else
                        {
                            player.hangingLeftEdge = false;
                            player.hangingRightEdge = false;
                        }
                        player.gimmickOffset.x = player.position.x - position.x;
                        player.gimmickOffset.y = player.position.y - position.y;
                        player.targetGimmick = this;
                        player.state = player.State_Hanging;
                        player.SetPlayerAnimation("Hanging", 0, 0);
                        player.onGround = false;
                        player.jumpAbilityFlag = false;
                        player.boostCount = 0;
                        FPAudio.PlaySfx(sfxBar);
                        player.Action_StopSound();
                    }

                    // Runs each frame for any hanging player touching the bar: it pushes the lift
                    // and pins the player to the bar, so they ride along with it.
                    if (player.state == player.State_Hanging) {
                        BarWeight();

                        player.position.x = position.x;
                        player.position.y = position.y + barDimensions.top - 8f - player.hbTouch.top;

                        targetPlayer = player;
                    }
                }
                else if (player.state == player.State_Hanging)
                {
                    // Reached only by a hanging player who overlaps the bar but still has barTimer
                    // left; outside the bar's horizontal span, genericTimer is cleared.
                    if (player.position.x > position.x + barDimensions.right || player.position.x < position.x + barDimensions.left)
                    {
                        player.state = player.State_Hanging;
                        player.genericTimer = 0f;
                    }
                }
                
            }

            // The right box is tested first, so a player touching both boxes is clamped only on
            // the right; the clamp stops them at the inner edge of the box and marks that side.
            if (allowSliding) {
                if (FPCollision.CheckAABB(this, barEdgeRight, entity, player.hbTouch))
                {
                    player = (FPPlayer)entity;

                    if (player.state == player.State_Hanging && player.position.x > position.x + barEdgeRight.left)
                    {
                        player.position.x = position.x + barEdgeRight.left;
                        player.velocity.x = 0f;
                        player.hangingRightEdge = true;
                    }
                }
                else if (FPCollision.CheckAABB(this, barEdgeLeft, entity, player.hbTouch))
                {
                    player = (FPPlayer)entity;

                    if (player.state == player.State_Hanging && player.position.x < position.x + barEdgeLeft.right)
                    {
                        player.position.x = position.x + barEdgeLeft.right;
                        player.velocity.x = 0f;
                        player.hangingLeftEdge = true;
                    }
                }
            }
        }

        // Decay runs only away from the start point, at half the rate BarWeight adds, so a hanging
        // player still nets +0.1 * liftSpeed per frame unit while an empty bar falls back; at
        // position 0, accel keeps its value.
        if (currentPos > 0) {
            accel = Mathf.Max(accel - (liftSpeed * 0.1f * FPStage.deltaTime), -liftSpeed);

            if (targetPlayer != null && targetPlayer.state != targetPlayer.State_Hanging) {
                // Carries 0.625 of the bar's last step into the player's velocity; a step of (0,
                // -4) adds (0, -2.5).
                targetPlayer.velocity += relativeSpeed * 0.625f;
                targetPlayer = null;
            }
        }
    }

    void BarWeight()
    {
        // Raises accel by 0.2 * liftSpeed per frame unit, up to liftSpeed.
        accel = Mathf.Min(accel + (liftSpeed * 0.2f * FPStage.deltaTime), liftSpeed);
    }
}
