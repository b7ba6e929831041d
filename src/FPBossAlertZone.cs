/*
 * Rectangle zone that reacts the first time the camera's target player is strictly inside it.
 * Start fixes the edges from the position and half-size range; LateUpdate then optionally spawns
 * the alert bar and text with a sound and fades the music.
 */
using UnityEngine;

public class FPBossAlertZone : MonoBehaviour {

	[Header("Hotspot Settings")]
	public Vector2 range;
	
	public bool displayWarning;
	public AudioClip sfxBossAlert;
	
	public bool fadeMusic;

	[HideInInspector] public float edgeLeft;
	[HideInInspector] public float edgeRight;
	[HideInInspector] public float edgeTop;
	[HideInInspector] public float edgeBottom;
	
	bool playerInRange;
	bool enforceBoundaryL;
	bool enforceBoundaryR;
	bool enforceBoundaryT;
	bool enforceBoundaryB;

	/// <summary>
	/// Dark 48-unit square marks the zone's centre; the outline shows the full area at twice range.
	/// </summary>
	void OnDrawGizmos () {
		Gizmos.color = new Color(0,0,0,0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(48,48,1));
		Gizmos.color = new Color(1,0.8f,0,0.5f);
		Gizmos.DrawWireCube(transform.position,new Vector3(range.x*2,range.y*2,1));
	}
	
	void Start () {
		edgeLeft = transform.position.x - range.x;
		edgeRight = transform.position.x + range.x;
		edgeBottom = transform.position.y - range.y;
		edgeTop = transform.position.y + range.y;
	}

	void LateUpdate () {
		if (FPCamera.stageCamera.targetPlayer != null) {
			if ((FPCamera.stageCamera.targetPlayer.position.x > edgeLeft) &&
			(FPCamera.stageCamera.targetPlayer.position.x < edgeRight) &&
			(FPCamera.stageCamera.targetPlayer.position.y > edgeBottom) &&
			(FPCamera.stageCamera.targetPlayer.position.y < edgeTop) &&
			!playerInRange) {
				playerInRange = true;
				if (displayWarning) {
					FPStage.CreateStageObject(BossAlertBar.classID, 0, -64);
					FPStage.CreateStageObject(BossAlertText.classID, 320, -64);
					FPAudio.PlaySfx(sfxBossAlert);
				}
				if (fadeMusic) {
					FPAudio.FadeMusic();
				}
			}
		}
	}
}
