using UnityEngine;

/// <summary>
/// An enemy shot: it flies by its velocity under gravityStrength, hurts a player it touches by
/// attackPower and explodes then, or when explodeTimer runs out, leaving a WhiteBurst where
/// explodeType says so.
/// </summary>
public class ProjectileBasic : FPBaseObject
{
    public static int classID;

    public RuntimeAnimatorController animatorController;
    public Animator animator;
    public FPExplodeType explodeType;
    public AudioClip sfxExplode;
    public FPBaseObject parentObject;
    public float attackPower;
    public float explodeTimer;
    public float gravityStrength;

    FPHitBox hbTouch = new FPHitBox { left = -8, right = 8, top = 8, bottom = -8, enabled = true };

    new void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    /// <summary>Each shot starts plain: the shooter sets what differs.</summary>
    public override void ObjectCreated()
    {
        explodeType = FPExplodeType.NONE;
        parentObject = null;
        attackPower = 1;
        explodeTimer = 120;
        gravityStrength = 0;
    }

    protected void Update()
    {
        velocity.y += gravityStrength * FPStage.deltaTime;
        position += velocity * FPStage.deltaTime;
        explodeTimer -= FPStage.deltaTime;

        FPBaseObject entity = null;
        while (FPStage.ForEach(FPPlayer.classID, ref entity))
        {
            FPPlayer player = (FPPlayer)entity;
            if (FPCollision.CheckAABB(this, hbTouch, entity, player.hbTouch) && player.invincibilityTime <= 0)
            {
                player.healthDamage += attackPower;
                explodeTimer = 0;
            }
        }

        if (explodeTimer <= 0)
            Action_Explode();
    }

    void Action_Explode()
    {
        if (explodeType == FPExplodeType.WHITEBURST)
            FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
        FPAudio.PlaySfx(sfxExplode);
        FPStage.DestroyStageObject(this);
    }
}
