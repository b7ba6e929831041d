/*
 * Turns a horizontal bar into a hang point that sinks under a hanging player and springs back when
 * released. Update grabs falling players that overlap barDimensions, holds them in the hanging
 * state and calls BarWeight to lower the bar. With allowSliding, two 20-wide boxes at the bar's
 * ends stop sliding players at the edges. Drawbridge compares position.y with startY, so any sag
 * below the rest height counts as a pull.
 */
using UnityEngine;

public class DrawbridgeLever : FPBaseObject
{
	public static int classID;
	
	[Header("Bar Settings")]
	public FPHitBox barDimensions;
	private FPHitBox barEdgeLeft;
	private FPHitBox barEdgeRight;
	public bool allowSliding = false;

    public AudioClip sfxBar;
	
	[HideInInspector]
	public float startY;
	
	private float accel = 0;
	
	void Start ()
	{
		// The edge boxes are 16 tall and cover the outer 20 units at each end of the bar, so a bar
		// from -60 to 60 gives edges from -60 to -40 and from 40 to 60.
		barEdgeLeft.bottom = -8;
		barEdgeLeft.top = 8;
		barEdgeLeft.right = barDimensions.left + 20;
		barEdgeLeft.left = barDimensions.left;
		barEdgeLeft.enabled = true;
		
		barEdgeRight.bottom = -8;
		barEdgeRight.top = 8;
		barEdgeRight.right = barDimensions.right;
		barEdgeRight.left = barDimensions.right - 20;
		barEdgeRight.enabled = true;
		
		barDimensions.enabled = true;
		
		startY = transform.position.y;
		
		base.Start();
		
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}
	
	void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 0.75f, 0.5f);
        Gizmos.DrawCube(new Vector3((barDimensions.right+barDimensions.left)*0.5f+transform.position.x,(barDimensions.top+barDimensions.bottom)*0.5f+transform.position.y, transform.position.z), new Vector3(barDimensions.right-barDimensions.left,barDimensions.top-barDimensions.bottom,1));
    }
	
	void Update()
	{
		FPBaseObject player = null;
        while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer p = (FPPlayer)player;

            if (FPCollision.CheckAABB(this, barDimensions, player, p.hbTouch))
            {
                if (p.state != p.State_Hurt && p.state != p.State_KO && p.barTimer <= 0f)
                {
					float ypos;
					
					// ypos moves the grab test point for each character: 12 lower for Milla and 8
					// lower after an animator switch.
					if (p.characterID == FPCharacterID.MILLA)
						ypos = p.position.y - 12;
					else if (p.hasSwitchedAnimators == true)
						ypos = p.position.y - 8;
					else
						ypos = p.position.y;
					
                    // A player grabs only while falling and once the adjusted height reaches the
                    // attach height just under the bar.
                    if (p.velocity.y < 0 && ypos <= position.y - p.hbTouch.top)
					{
						p.position.y = position.y - p.hbTouch.top;
						
						// Without sliding, the player is centred on the bar and both edge flags
						// are set.
						if (allowSliding == false)
						{
							p.hangingLeftEdge = true;
							p.hangingRightEdge = true;
							p.position.x = position.x;

						}
						else
						{
							p.hangingLeftEdge = false;
							p.hangingRightEdge = false;
						}
						
						p.gimmickOffset.x = p.position.x - position.x;
						p.gimmickOffset.y = p.position.y - position.y;
						p.targetGimmick = this;
						p.state = p.State_Hanging;
						p.SetPlayerAnimation("Hanging");
						p.onGround = false;
						p.jumpAbilityFlag = false;
						p.boostCount = 0;
                        FPAudio.PlaySfx(sfxBar);
                        p.Action_StopSound();
                    }
						
                    if (p.state == p.State_Hanging)
                    {
                        // On each hanging frame the bar sinks and the player is held 8 below the
                        // grab height, so player and bar drop together.
                        BarWeight();
                        p.position.y = position.y - 8 - p.hbTouch.top;
                    }

                }
				else if (p.state == p.State_Hanging)
				{
					if (p.position.x > position.x + barDimensions.right || p.position.x < position.x + barDimensions.left)
					{
						p.state = p.State_Hanging;
						p.genericTimer = 0;
					}
				}
            }
			
			if (allowSliding == true)
			{
				// The right edge is checked first, so a player touching it is not tested against
				// the left edge in that frame.
				if (FPCollision.CheckAABB(this, barEdgeRight, player, p.hbTouch))
				{
					p = (FPPlayer)player;
					
					if (p.state == p.State_Hanging && p.position.x > position.x + barEdgeRight.left)
					{
						p.position.x = position.x + barEdgeRight.left;
						p.velocity.x = 0;
						p.hangingRightEdge = true;
					}
				}
				else if (FPCollision.CheckAABB(this, barEdgeLeft, player, p.hbTouch))
				{
					p = (FPPlayer)player;
					
					if (p.state == p.State_Hanging && p.position.x < position.x + barEdgeLeft.right)
					{
						p.position.x = position.x + barEdgeLeft.right;
						p.velocity.x = 0;
						p.hangingLeftEdge = true;
					}
				}
			}
        }
		
		// BarWeight zeroes accel on every hanging frame, so the bar only speeds back up once no
		// one is hanging, and it is clamped at startY.
		if (position.y < startY)
		{
			accel += FPStage.deltaTime * 0.2f;
			position.y = Mathf.Min(position.y + accel, startY);
		}
	}
	
	void BarWeight()
	{
		accel = 0;
		// The bar sinks 2 per unit of deltaTime and stops at startY - 40.
		position.y = Mathf.Max(position.y - 2 * FPStage.deltaTime, startY - 40);
	}
}
