using UnityEngine;

/// <summary>
/// A piece of a broken object: it flies by its velocity under gravityStrength and goes once it has
/// fallen off screen.
/// </summary>
public class Debris : FPBaseObject
{
    public static int classID;

    public float gravityStrength;
    public Sprite debrisSprite;
    public bool playSound;
    public SpriteRenderer spriteRenderer;

    new void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    public override void ObjectCreated()
    {
        playSound = false;
        scale = new Vector3(1, 1, 1);
    }

    void Update()
    {
        spriteRenderer.sprite = debrisSprite;
        velocity.y += gravityStrength * FPStage.deltaTime;
        position += velocity * FPStage.deltaTime;
        if (FPCamera.stageCamera.OffScreen(position, 64))
            FPStage.DestroyStageObject(this);
    }
}
