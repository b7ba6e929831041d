/*
 * Runs a platform once along the x axis whenever a player enters a trigger range, then parks it
 * off-screen until the next run. Start records the spawn point and parks the object at (-999,
 * 999). Update gates everything on respawnDelay and activates on players between triggerStartX and
 * triggerEndX. While active it moves at moveSpeed, carries players and MeteorRollers standing on
 * its collider, and shows itself only between triggerShowX and triggerHideX.
 */
using UnityEngine;

public class MovingTrain : FPBaseObject
{
	public static int classID;
	
	[Header("MovingTrain Settings")]
	public float triggerStartX;
	public float triggerEndX;
	public float triggerShowX;
	public float triggerHideX;
	public float moveSpeed = 20f;
	public float distanceToTravel = 4000f;
	public float startingXOffset;
	public float respawnDelay;
	public bool playSounds = false;
	
	private Vector2 start;
	private bool active = false;
	private Collider2D colliderPlatform;
	private float genericTimer = 0f;
	private Vector2 playerVelocity;
	private bool xOffsetTriggered = false;
	
	void OnDrawGizmos()
    {
		if (GetComponent<Collider2D>() != null)
		{
			Gizmos.color = new Color(1f, 0.5f, 0f, 1.0f);
	        Vector3 size;
	        size.z = 1f;
	        Vector3 cubeCenter;
	        cubeCenter.z = 0;
			
			Sprite sp = GetComponent<SpriteRenderer>().sprite;
			size.x = sp.bounds.size.x;
			size.y = sp.bounds.size.y;
			cubeCenter.y = transform.position.y;
			cubeCenter.x = transform.position.x + distanceToTravel;
	        Gizmos.DrawWireCube(cubeCenter, size);
		}
    }
	
	void Start ()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;
		transform.position = new Vector3(-999f, 999f, transform.position.z);
		colliderPlatform = GetComponent<Collider2D>();

		base.Start();
		
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}
	
	void Update()
	{
		// The gate runs even while active: after an activation resets the timer, the train waits
		// one full respawnDelay before moving, and while idle, players are checked once per delay.
		if (genericTimer < respawnDelay)
		{
			genericTimer += FPStage.deltaTime;
			return;
		}
		
		if (!active)
		{
			genericTimer = 0f;
			
			FPBaseObject player = null;

			while (FPStage.ForEach(FPPlayer.classID, ref player))
			{
				FPPlayer p = (FPPlayer)player;
				
				if (p.position.x > triggerStartX && p.position.x < triggerEndX)
				{
					active = true;
					// The offset applies from the second run on: with start.x at 100 and an offset
					// of 500, the first run begins at 100 and later runs at 600, while every end
					// point uses the offset start.x.
					position.x = start.x;
					if (xOffsetTriggered == false)
					{
						start.x += startingXOffset;
						xOffsetTriggered = true;
					}
				}
			}
		}
		else
		{
			position.x += moveSpeed * FPStage.deltaTime;
			
			if (colliderPlatform != null)
			{
				FPBaseObject player = null;
		        while (FPStage.ForEach(FPPlayer.classID, ref player))
				{
					FPPlayer p = (FPPlayer)player;
					
					if (p.colliderWall == null && p.colliderGround == colliderPlatform)
					{
						p.position.x += moveSpeed * FPStage.deltaTime;
						
						// playerVelocity remembers what this train gave; a player who leaves is
						// cleared only if their platform velocity still matches it.
						playerVelocity = new Vector2(moveSpeed, 0f);
						p.currentPlatformVelocity = playerVelocity;
					}
					else if (p.currentPlatformVelocity == playerVelocity)
					{
						p.currentPlatformVelocity = new Vector2(0f, 0f);
						playerVelocity = new Vector2(0f, 0f);
					}
				}
				
				player = null;
		        while (FPStage.ForEach(MeteorRoller.classID, ref player))
				{
					MeteorRoller p = (MeteorRoller)player;
					
					if (p.colliderWall == null && p.colliderGround == colliderPlatform)
					{
						p.position.x += moveSpeed * FPStage.deltaTime;
					}
				}
			}
			
			
			// The comparisons flip with the sign of moveSpeed, so a negative speed travels
			// leftward through the same show and hide bounds.
			if ((moveSpeed > 0f && position.x > triggerShowX && position.x < triggerHideX) || (moveSpeed < 0f && position.x < triggerShowX && position.x > triggerHideX))
			{
				position.y = start.y;
			}
			else if ((moveSpeed > 0f && position.x > triggerHideX) || (moveSpeed < 0f && position.x < triggerHideX))
			{
				position.y = 999f;
			}
			
			if ((moveSpeed > 0f && position.x > start.x + distanceToTravel) || (moveSpeed < 0f && position.x < start.x + distanceToTravel))
			{
				position.x = -999f;
				position.y = 999f;
				active = false;
			}
		}
	}
}
