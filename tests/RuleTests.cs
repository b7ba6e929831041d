/*
 * Exercises FPCollision, FPStage and FPBaseEnemy.DamageCheck on small stages built through
 * TestStage. Each test starts from TestStage.New and, where objects must settle first, runs frames
 * with TestStage.Run before checking results. The collision tests place bare FPBaseObjects and
 * compare the axis-aligned check with the angle-aware one. The stage tests follow type ids, the
 * ForEach cursor, reuse of destroyed objects and the frame when registration becomes visible. The
 * damage tests place an enemy whose small weakpoint sits inside a wider block box, next to an
 * attacking player.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>FPCollision: boxes at their owners' positions, turned boxes, and the terrain.</summary>
public class CollisionTests
{
    /// <summary>
    /// Places an object through TestStage, then sets position and angle directly; the checks below
    /// react to edits of the position field alone.
    /// </summary>
    static FPBaseObject At(float x, float y, float angle = 0)
    {
        FPBaseObject obj = TestStage.Place<FPBaseObject>(x, y);
        obj.position = new Vector2(x, y);
        obj.angle = angle;
        return obj;
    }

    [Fact]
    public void BoxesOverlapAtTheirOwnersPositionsAndDisabledBoxesTouchNothing()
    {
        TestStage.New();
        FPBaseObject a = At(0, 0), b = At(15, 0);
        FPHitBox box = TestStage.Box(8, 8);
        // At 15 apart on x the boxes overlap under both checks. Moving b to 16 up, with x still
        // 15, clears the axis-aligned check, so these distances bracket where the box's reach
        // ends.
        Assert.True(FPCollision.CheckAABB(a, box, b, box));
        Assert.True(FPCollision.CheckOOBB(a, box, b, box));
        b.position.y = 16;
        Assert.False(FPCollision.CheckAABB(a, box, b, box));
        b.position.y = 0;
        // Only one side of each pair is disabled, showing that a disabled box on either the first
        // or the second object is enough to report no contact.
        FPHitBox off = box;
        off.enabled = false;
        Assert.False(FPCollision.CheckAABB(a, off, b, box));
        Assert.False(FPCollision.CheckOOBB(a, box, b, off));
    }

    [Fact]
    public void TurnedBoxesCollideByTheirAngle()
    {
        TestStage.New();
        // A long flat bar turned upright reaches a box above it only when turned.
        FPBaseObject bar = At(0, 0, 90), above = At(0, 40);
        FPHitBox long_ = TestStage.Box(50, 4), small = TestStage.Box(4, 4);
        // CheckAABB does not turn the box by its owner's angle, so the 50-wide bar still lies flat
        // and misses the box 40 above. CheckOOBB turns the bar upright, so it reaches that box.
        Assert.False(FPCollision.CheckAABB(bar, long_, above, small));
        Assert.True(FPCollision.CheckOOBB(bar, long_, above, small));
        // Turned 45 degrees, a box's corner reaches past its unturned edge, but a box beside the
        // turned bar's middle is missed.
        FPBaseObject side = At(30, 0);
        bar.angle = 45;
        Assert.True(FPCollision.CheckAABB(bar, long_, side, small));
        Assert.False(FPCollision.CheckOOBB(bar, long_, side, small));
    }

    [Fact]
    public void TerrainIsEveryEnabledColliderTaggedTerrain()
    {
        TestStage.New(0);
        FPBaseObject falling = At(0, 30);
        // With radius 24, a circle at height 30 misses the terrain and one at 20 touches it. At
        // that same height, a box of height 24 touches the terrain and one of 16 does not.
        Assert.False(FPCollision.CheckTerrainCircle(falling, 24));
        falling.position.y = 20;
        Assert.True(FPCollision.CheckTerrainCircle(falling, 24));
        Assert.True(FPCollision.CheckTerrainOOBB(falling, TestStage.Box(8, 24)));
        Assert.False(FPCollision.CheckTerrainOOBB(falling, TestStage.Box(8, 16)));

        BoxCollider2D ledge = TestStage.Floor(300, 100, 100);
        falling.position = new Vector2(300, 110);
        // From a touching setup, the tag, the enabled flag and the tag again are changed one at a
        // time, with enabled restored before retagging. Each false result is therefore owed to
        // that single change.
        ledge.gameObject.tag = "Terrain Platform";
        Assert.True(FPCollision.CheckTerrainCircle(falling, 24));
        ledge.enabled = false;
        Assert.False(FPCollision.CheckTerrainCircle(falling, 24));
        ledge.enabled = true;
        ledge.gameObject.tag = "Untagged";
        Assert.False(FPCollision.CheckTerrainCircle(falling, 24));
    }
}

/// <summary>FPStage: type ids, handing out and taking back objects, and registration.</summary>
public class StageRuleTests
{
    [Fact]
    public void TypesGetOneIdEachFromOneAndUnknownNamesMinusOne()
    {
        TestStage.New();
        ProtoPincerBall a = TestStage.Place<ProtoPincerBall>(0, 0), b = TestStage.Place<ProtoPincerBall>(50, 0);
        TestStage.Run(1);
        // Ids start at 1 and are shared by every instance of a type, so both balls carry the same
        // objectID. FindObjectType maps the class name to that id and gives -1 for a name no type
        // has.
        Assert.True(ProtoPincerBall.classID >= 1);
        Assert.Equal(ProtoPincerBall.classID, FPStage.FindObjectType("ProtoPincerBall"));
        Assert.Equal(ProtoPincerBall.classID, a.objectID);
        Assert.Equal(a.objectID, b.objectID);
        Assert.NotEqual(Debris.classID, ProtoPincerBall.classID);
        Assert.Equal(-1, FPStage.FindObjectType("NoSuchObject"));
        // InPlay is expected to list the balls in the order they were placed.
        Assert.Equal(new List<ProtoPincerBall> { a, b }, TestStage.InPlay<ProtoPincerBall>(ProtoPincerBall.classID));
        FPBaseObject none = null;
        // ForEach over id 0 returns false on its first call.
        Assert.False(FPStage.ForEach(0, ref none));
    }

    [Fact]
    public void ForEachVisitsEveryObjectWhileObjectsAreDestroyedAndCreated()
    {
        TestStage.New();
        TestStage.Run(1);
        // Three sparks at x 0, 1 and 2 let the visiting order be read from their positions.
        for (int i = 0; i < 3; i++) FPStage.CreateStageObject(HitSpark.classID, i, 0);
        List<float> seen = new List<float>();
        FPBaseObject obj = null;
        // ForEach uses obj as its cursor, starting from null. Destroying the current spark, and
        // creating a Shade after the first visit, must neither skip nor repeat a spark, so the
        // visits come out as 0, 1, 2.
        while (FPStage.ForEach(HitSpark.classID, ref obj))
        {
            seen.Add(obj.position.x);
            FPStage.DestroyStageObject(obj);
            if (seen.Count == 1) FPStage.CreateStageObject(Shade.classID, 0, 0);
        }
        Assert.Equal(new List<float> { 0, 1, 2 }, seen);
        Assert.Empty(TestStage.InPlay<HitSpark>(HitSpark.classID));
    }

    [Fact]
    public void CreateStageObjectReusesAnObjectTakenOutOfPlayAndCopiesWhenNoneIsFree()
    {
        TestStage.New();
        TestStage.Run(1);
        ProjectileBasic first = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, 10, 20);
        first.explodeTimer = 5;
        first.velocity = new Vector2(3, 0);
        // The first projectile is still in play, so the second request gets a different object.
        ProjectileBasic second = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, 0, 0);
        Assert.NotSame(first, second);
        Assert.Equal(new Vector3(10, 20, 0), first.transform.position);

        FPStage.DestroyStageObject(first);
        // With first destroyed, the next request hands back the same instance at the new position.
        // Its velocity is reset to zero and explodeTimer to 120, instead of keeping the (3, 0) and
        // 5 set above.
        ProjectileBasic again = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, 40, 50);
        Assert.Same(first, again);
        Assert.Equal(new Vector2(40, 50), again.position);
        Assert.Equal(new Vector2(0, 0), again.velocity);
        Assert.Equal(120, again.explodeTimer);
        // Class id 0 gives null instead of an object.
        Assert.Null(FPStage.CreateStageObject(0, 0, 0));
    }

    /// <summary>Records, in each Update, whether the stage had registered its objects.</summary>
    class RegistrationProbe : MonoBehaviour
    {
        /// <summary>
        /// One entry per Update call, in frame order.
        /// </summary>
        public List<bool> seen = new List<bool>();

        void Update()
        {
            seen.Add(FPStage.objectsRegistered);
        }
    }

    [Fact]
    public void ObjectsRegisteredOnlyFromTheSecondFrame()
    {
        TestStage.New();
        TestStage.Run(1);
        TestStage.New();
        RegistrationProbe probe = new GameObject("Probe").AddComponent<RegistrationProbe>();
        // The probe is added after the second New, so its two Updates see that stage's first and
        // second frames. Objects are expected to be unregistered during the first frame and
        // registered by the second.
        TestStage.Run(2);
        Assert.Equal(new List<bool> { false, true }, probe.seen);
    }
}

/// <summary>FPBaseEnemy.DamageCheck: what a player's attack does to an enemy.</summary>
public class DamageCheckTests
{
    static FPBaseEnemy Enemy(float health)
    {
        FPBaseEnemy enemy = TestStage.Place<FPBaseEnemy>(0, 0);
        // The tests rely on an attacker at x 10 reaching this 16-wide weakpoint, and on one at x
        // 50 touching only the 40-wide block box.
        enemy.hbWeakpoint = TestStage.Box(16, 16);
        enemy.hbBlock = TestStage.Box(40, 16);
        enemy.health = health;
        return enemy;
    }

    [Fact]
    public void AttackOnTheWeakpointHitsThenKnocksOutAndInvincibilityBlocksAll()
    {
        TestStage.New();
        FPBaseEnemy enemy = Enemy(3);
        FPPlayer player = TestStage.Attacker(10, 0, 2);
        TestStage.Run(1);
        // Health goes from 3 to 1, so this attack deals 2. The invincibility it leaves makes the
        // next check return 0.
        Assert.Equal(FPHitResult.HIT_WEAK, enemy.DamageCheck());
        Assert.Equal(1, enemy.health);
        Assert.Equal(0, enemy.DamageCheck());
        // Clearing invincibility lets the same attack land again, and 2 damage against 1 health
        // knocks the enemy out.
        enemy.invincibility = 0;
        Assert.Equal(FPHitResult.KILL, enemy.DamageCheck());
        player.hbAttack.enabled = false;
        Assert.Equal(0, enemy.DamageCheck());
    }

    [Fact]
    public void AttackOnTheBlockBoxAloneIsBlocked()
    {
        TestStage.New();
        FPBaseEnemy enemy = Enemy(3);
        TestStage.Attacker(50, 0);
        TestStage.Run(1);
        // Touching only the block box, the attack leaves health at 3.
        Assert.Equal(3, enemy.DamageCheck());
        Assert.Equal(3, enemy.health);
    }

    [Fact]
    public void FreezingAttackFreezesAndTheEnemyThawsBackToItsState()
    {
        TestStage.New();
        FPBaseEnemy enemy = Enemy(3);
        FPPlayer player = TestStage.Attacker(0, 0, 1, true);
        TestStage.Run(1);
        // A no-op state with its own identity, so the thaw can be checked to restore this exact
        // delegate.
        FPObjectState before = () => { };
        enemy.state = before;
        Assert.Equal(FPHitResult.FREEZE, enemy.DamageCheck());
        Assert.Equal(3, enemy.health);
        // The script freezes it as the enemies do, with ice blocks.
        player.hbAttack.enabled = false;
        enemy.state = null;
        enemy.frozen = true;
        enemy.iceBlock = Object.Instantiate(FPResources.childSprite[0]);
        enemy.iceBlockBack = Object.Instantiate(FPResources.childSprite[1]);
        float timer = enemy.freezeTimer;
        // Each DamageCheck counts the freeze down by one. With freezeTimer read as, say, 120,
        // these 119 calls leave the enemy frozen and the 120th thaws it. The thaw restores the
        // state held when the freezing hit landed, not the null set above.
        for (int i = 1; i < timer; i++) enemy.DamageCheck();
        Assert.True(enemy.frozen);
        enemy.DamageCheck();
        Assert.False(enemy.frozen);
        Assert.Same(before, enemy.state);
        // Unity's == reports a destroyed object as null, which is how both ice blocks are checked
        // as gone.
        Assert.True(enemy.iceBlock == null && enemy.iceBlockBack == null);
    }

    [Fact]
    public void FrozenEnemyIsKnockedOutByItsNextHit()
    {
        TestStage.New();
        FPBaseEnemy enemy = Enemy(1);
        enemy.frozen = true;
        enemy.freezeTimer = 100;
        enemy.iceBlock = Object.Instantiate(FPResources.childSprite[0]);
        TestStage.Attacker(0, 0, 1, true);
        TestStage.Run(1);
        // A freezing attack on an already frozen enemy with 1 health knocks it out. It also ends
        // the freeze long before its 100 frames and destroys the ice block.
        Assert.Equal(FPHitResult.KILL, enemy.DamageCheck());
        Assert.False(enemy.frozen);
        Assert.True(enemy.iceBlock == null);
    }
}
