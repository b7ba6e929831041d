/*
 * A firefly drifts around its placed position on an oval whose size and starting phase come from
 * sines and cosines of that position, so each placed firefly moves and animates differently
 * without any random calls.
 */
using UnityEngine;

public class Firefly : FPBaseObject {
    public static int classID;

    // Local
    Vector2 range;

    Vector2 offset;

    Vector2 start;

    // Use this for initialization
    new void Start()
    {
        start.x = transform.position.x;
        start.y = transform.position.y;

        // Radii span 100 to 260 horizontally and 100 to 200 vertically.
        range.x = (Mathf.Abs(Mathf.Sin(start.x)) * 160f) + 100;
        range.y = (Mathf.Abs(Mathf.Sin(start.y)) * 100f) + 100;

        offset.x = (Mathf.Abs(Mathf.Cos(start.x)) * 360f);
        offset.y = (Mathf.Abs(Mathf.Cos(start.y)) * 360f);

        // Starts the animation at a point in its length set by the position.
        GetComponent<Animator>().Play("DV_firefly", -1, Mathf.Abs(Mathf.Sin(start.x + start.y)));

        base.Start();

		classID = FPStage.RegisterObjectType (gameObject, GetType ().Name, 0);
		objectID = Firefly.classID;
    }
	
    // Update is called once per frame
    void Update()
    {
        position.x = start.x + (Mathf.Cos(Mathf.Deg2Rad * offset.x) * range.x);
        position.y = start.y + (Mathf.Sin(Mathf.Deg2Rad * offset.y) * range.y);

        // X completes a cycle every 360 frame units and y every 720, tracing a looping path.
        offset.x += 1f * FPStage.deltaTime;
        offset.y += 0.5f * FPStage.deltaTime;

        if (offset.x >= 360f) offset.x -= 360f;
        if (offset.y >= 360f) offset.y -= 360f;
    }
}
