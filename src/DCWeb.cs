/*
 * Breakable web segment owned by a DrakeCoccoon. The boss's death sequence finds segments through
 * FPStage.ForEach and calls Action_Break, which throws one debris piece per debrisSprites entry,
 * spawns an explosion and removes the segment.
 */
using System;
using UnityEngine;

public class DCWeb : FPBaseObject {
	public static int classID;
	
	public DrakeCoccoon parentObject;
	[HideInInspector] public int segmentID;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	
	void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}
	
	void Update () {
		
	}
	
	void State_Default () {

	}

	public void Action_Break () {
		for (int i = 0; i < debrisSprites.Length; i++) {
			Action_Debris(i);
		}
		FPStage.CreateStageObject(Explosion.classID,position.x,position.y);
		FPStage.DestroyStageObject(this);
	}

	/// <summary>
	/// Upward speed grows by 3 per index, so piece 0 leaves at 0–2 and piece 3 at 9–11, stacking
	/// the pieces vertically; screen shake is raised to at least 10.
	/// </summary>
	void Action_Debris (int sprite) {
		Debris d = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);

		d.velocity.x = UnityEngine.Random.Range(-6f,6f);
		d.velocity.y = UnityEngine.Random.Range(0f,2f)+(sprite*3);

		d.gravityStrength = -0.7f;
		d.debrisSprite = debrisSprites[sprite];
		d.playSound = true;
		d.scale = scale;
	}
}
