/*
 * Places enemies with set parameters near a player and steps the stage until each one attacks, is
 * hit and breaks apart. Parts, hit boxes and sprites come from TestStage helpers. The hit comes
 * from a short-lived player made by TestStage.Attacker, which each test removes after a frame or
 * two. Counts of debris, crystals and explosions in play, read by class ID, check what each
 * knockout leaves behind. Checks that a part == null rely on the engine stub's equality, which
 * counts destroyed objects as null.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Rounding to three decimals lets exact Assert.Equal checks on distances such as 84 hold
    /// despite float error.
    /// </summary>
    static float Distance(Vector2 point, float x, float y)
    {
        return (float)System.Math.Round(System.Math.Sqrt((point.x - x) * (point.x - x) + (point.y - y) * (point.y - y)), 3);
    }

    static int Count(int classID)
    {
        return TestStage.InPlay<FPBaseObject>(classID).Count;
    }

    /// <summary>The debris, crystals and explosions in play.</summary>
    static void AssertBurst(int debris, int crystals, int explosions)
    {
        // Comparing one array puts all three counts in a single failure message.
        Assert.Equal(new[] { debris, crystals, explosions }, new[] { Count(Debris.classID), Count(ItemCrystal.classID), Count(Explosion.classID) });
    }

    [Fact]
    public void BlastCone()
    {
        TestStage.New(0);
        TestStage.Player(100, 300);
        BlastCone cone = TestStage.Place<BlastCone>(300, 100);
        cone.jetpackSprite = TestStage.Prefab<FPChildSprite>("ConeJetpack");
        cone.turretSprite = TestStage.Prefab<FPChildSprite>("ConeTurret");
        cone.hbWeakpoint = TestStage.Box(16, 16);
        cone.health = 3;
        cone.debrisSprites = TestStage.Sprites(4);
        TestStage.Run(2);
        // y bobs by 4 * sin(angle) around the placed 100, and after two frames the angle is 10
        // degrees.
        Assert.Equal(100 + Mathf.Sin(10 * Mathf.Deg2Rad) * 4, cone.position.y, 4);
        // The player at x 100 is to the cone's left, and the cone faces left with scale.x -1.
        Assert.Equal((FPDirection.FACING_LEFT, -1f), (cone.direction, cone.scale.x));
        // The first shot appears on frame 43 and the second on frame 93, 50 frames later.
        TestStage.RunUntil(() => Count(ProjectileBasic.classID) == 1);
        Assert.Equal(43, EngineLoop.frameCount);
        ProjectileBasic shot = TestStage.InPlay<ProjectileBasic>(ProjectileBasic.classID)[0];
        TestStage.Run(1);
        // One frame after firing, the shot is at x 277, 23 left of the cone, with velocity.y 5.5.
        Assert.Equal(new Vector2(277, 5.5f), new Vector2(shot.position.x, shot.velocity.y));
        TestStage.RunUntil(() => Count(ProjectileBasic.classID) == 2);
        Assert.Equal(93, EngineLoop.frameCount);

        FPPlayer attacker = TestStage.Attacker(300, cone.position.y);
        TestStage.Run(1);
        // The hit takes health from 3 to 2 and switches the renderer to material 1; ten frames
        // after the attacker is removed it is back on material 0.
        Assert.Equal(2, cone.health);
        Assert.Same(FPResources.material[1], cone.GetComponent<SpriteRenderer>().material);
        FPStage.DestroyStageObject(attacker);
        TestStage.Run(10);
        Assert.Same(FPResources.material[0], cone.GetComponent<SpriteRenderer>().material);

        attacker = TestStage.Attacker(300, cone.position.y, 1, true);
        TestStage.Run(2);
        FPStage.DestroyStageObject(attacker);
        // frozenY is read after the freezing attacker is gone, and ten frames later y has not
        // changed, so the bob stops while the cone is frozen.
        float frozenY = cone.position.y;
        TestStage.Run(10);
        Assert.Equal((true, 1f), (cone.frozen, cone.health));
        Assert.True(cone.iceBlock.parentObject == cone && cone.iceBlockBack.parentObject == cone);
        Assert.Equal(frozenY, cone.position.y);

        attacker = TestStage.Attacker(300, cone.position.y);
        TestStage.Run(1);
        FPStage.DestroyStageObject(attacker);
        // The next hit breaks the ice: frozen is cleared and both ice block references compare
        // equal to null.
        Assert.True(!cone.frozen && cone.iceBlock == null && cone.iceBlockBack == null);
        // koFrame marks the knockout, so the fall can be checked as 0.3 more downward speed per
        // frame since then, ending between y 17 and 24.
        int koFrame = EngineLoop.frameCount;
        TestStage.RunUntil(() => !cone.gameObject.activeSelf);
        Assert.InRange(cone.position.y, 17, 24);
        Assert.Equal(-0.3f * (EngineLoop.frameCount - koFrame), cone.velocity.y, 3);
        // Four debris pieces whose sprites make up the whole set of four means each sprite is used
        // exactly once.
        Assert.Equal(TestStage.Sprites(4).ToHashSet(), TestStage.InPlay<Debris>(Debris.classID).Select(d => d.debrisSprite).ToHashSet());
        AssertBurst(4, 3, 1);
        // The three crystals fly out with x velocities 2.87, 0 and -2.87, compared as hundredths
        // rounded to int.
        Assert.Equal(new[] { 287, 0, -287 }, TestStage.InPlay<ItemCrystal>(ItemCrystal.classID).Select(c => Mathf.RoundToInt(c.velocity.x * 100)));
        Assert.True(cone.turretSprite == null);
    }

    [Fact]
    public void CocoonAndCocoonSegment()
    {
        TestStage.New(150);
        TestStage.Player(300, 150).invincibilityTime = 10000;
        Cocoon cocoon = TestStage.Place<Cocoon>(300, 300);
        cocoon.segments = 3;
        cocoon.swingIntensity = 30;
        cocoon.swingSpeed = 3;
        cocoon.hbWeakpoint = cocoon.hbAttack = TestStage.Box(12, 12);
        cocoon.debrisSprites = TestStage.Sprites(4);
        cocoon.pfSegment = TestStage.Prefab<CocoonSegment>("CocoonLink");
        cocoon.pfSegment.hbWeakpoint = TestStage.Box(12, 12);
        cocoon.pfSegment.debrisSprites = TestStage.Sprites(4);
        cocoon.pfSegment.destroyedSprite = Resources.Load<Sprite>("LinkDestroyed");
        // The clip animates the cocoon's shootFlag field from 0 at its start to 1 at 0.25 s, and
        // the controller lists it after a Default clip.
        AnimationClip clip = new AnimationClip { name = "Shooting", length = 0.5f };
        clip.SetCurve("", typeof(Cocoon), "shootFlag", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1)));
        cocoon.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Default" }, clip } };
        TestStage.Run(25);
        Assert.Equal(0, Count(StingerBomb.classID));
        // at is read before the frame that drops the bomb, and the bomb starts 16 below that point
        // with velocity (0, -12).
        Vector2 at = cocoon.position;
        TestStage.Run(1);
        StingerBomb bomb = Assert.Single(TestStage.InPlay<StingerBomb>(StingerBomb.classID));
        Assert.Equal((new Vector2(at.x, at.y - 16), new Vector2(0, -12)), (bomb.position, bomb.velocity));
        // Over 91 frames the cocoon stays 84 from the pivot (300, 300), one link spacing of 28
        // beyond the last link at 56, and x sweeps 300 ± 42, which is 84 * sin(30) for
        // swingIntensity 30.
        float minX = 300, maxX = 300;
        for (int i = 0; i < 91; i++)
        {
            TestStage.Run(1);
            minX = Mathf.Min(minX, cocoon.position.x);
            maxX = Mathf.Max(maxX, cocoon.position.x);
            Assert.Equal(84, Distance(cocoon.position, 300, 300), 3);
        }
        Assert.Equal((258f, 342f), ((float)System.Math.Round(minX, 3), (float)System.Math.Round(maxX, 3)));
        Assert.Equal(1, Count(StingerBomb.classID));
        TestStage.RunUntil(() => Count(StingerBomb.classID) == 2, 16);

        var links = TestStage.InPlay<CocoonSegment>(CocoonSegment.classID);
        // The links hang 0, 28 and 56 from the pivot, and the lower two differ in x, so the chain
        // swings along with the cocoon.
        Assert.Equal(new[] { 0f, 28, 56 }, links.Select(l => Distance(l.position, 300, 300)));
        Assert.NotEqual(links[1].position.x, links[2].position.x);
        FPPlayer attacker = TestStage.Attacker(300, 300);
        // The box reaches 40 to either side, 20 above and 60 below the attacker at the pivot,
        // which covers all three links.
        attacker.hbAttack = new FPHitBox { left = -40, right = 40, top = 20, bottom = -60, enabled = true };
        TestStage.Run(1);
        FPStage.DestroyStageObject(attacker);
        Assert.All(links, l => Assert.Same(l.destroyedSprite, l.GetComponent<SpriteRenderer>().sprite));
        // Three SmokeBlasts are in play and the cocoon is down to health 1 on the hit frame; it
        // reaches 0 one frame later.
        Assert.Equal((3, 1f), (Count(SmokeBlast.classID), cocoon.health));
        TestStage.Run(1);
        Assert.True(cocoon.health == 0 && cocoon.releaseChildObjects);
        // Runs until the cocoon and every link are inactive; the released links end between y 150
        // and 174.
        TestStage.RunUntil(() => !cocoon.gameObject.activeSelf && links.All(l => !l.gameObject.activeSelf));
        Assert.All(links, l => Assert.InRange(l.position.y, 150, 174));
        AssertBurst(16, 3, 4);
    }

    [Fact]
    public void DrakeCoccoonAndDCWeb()
    {
        TestStage.New(0);
        TestStage.Player(500, 200).invincibilityTime = 10000;
        DrakeCoccoon boss = TestStage.Place<DrakeCoccoon>(500, 400);
        FPChildSprite part = TestStage.Prefab<FPChildSprite>("DrakePart");
        // One shared prefab stands for every body part except the ears, which are separate lists
        // of three.
        boss.body = boss.butt = boss.neck = boss.head = boss.frontLeftKnee = boss.frontRightKnee = boss.backLeftKnee = boss.backRightKnee = part;
        boss.frontLeftLeg = boss.frontRightLeg = boss.backLeftLeg = boss.backRightLeg = part;
        boss.leftEar = TestStage.Parts("DrakeEar", 3);
        boss.rightEar = TestStage.Parts("DrakeEar", 3);
        boss.walkRange = new Vector2(100, 20);
        boss.shootDelay = 50;
        boss.shootDuration = 20;
        boss.health = 2;
        boss.hbWeakpoint = TestStage.Box(40, 40);
        boss.hbHitGround = new FPHitBox { left = -40, right = 40, top = -30, bottom = -50, enabled = true };
        boss.debrisSprites = TestStage.Sprites(9);
        // Webs sit in pairs 30 and 90 either side of the boss's x 500 and weak points 60 either
        // side, while the last floor block at 380 lies off to the left.
        DCWeb[] webs = new[] { 470f, 530f, 410f, 590f }.Select(x => TestStage.Place<DCWeb>(x, 450)).ToArray();
        DCWeakPoint[] points = new[] { 440f, 560f }.Select(x => TestStage.Place<DCWeakPoint>(x, 430)).ToArray();
        FPBreakable[] floor = new[] { 440f, 500f, 560f, 380f }.Select(x => TestStage.Place<FPBreakable>(x, 150)).ToArray();
        foreach (DCWeb web in webs) web.parentObject = boss;
        foreach (DCWeakPoint point in points) point.parentObject = boss;
        foreach (FPBreakable block in floor) block.hbSolid = TestStage.Box(30, 16);
        // Only the three blocks near the boss's x are scriptedBreakOnly.
        floor[0].scriptedBreakOnly = floor[1].scriptedBreakOnly = floor[2].scriptedBreakOnly = true;
        float maxX = 0;
        // The assignment inside the condition records the boss's rightmost x on every frame; the >
        // 0 test just lets it run before the spark check.
        TestStage.RunUntil(() => (maxX = Mathf.Max(maxX, boss.position.x)) > 0 && Count(DelaySpark.classID) == 1);
        // The first DelaySpark appears on frame 63, by which time the boss has walked as far right
        // as x 605.
        Assert.Equal((63, 605f), (EngineLoop.frameCount, maxX));
        DelaySpark spark = TestStage.InPlay<DelaySpark>(DelaySpark.classID)[0];
        // The spark starts 64 below the boss.
        Assert.Equal(new Vector2(boss.position.x, boss.position.y - 64), spark.position);

        FPPlayer attacker = TestStage.Attacker(boss.position.x, boss.position.y, 2);
        TestStage.Run(1);
        FPStage.DestroyStageObject(attacker);
        int deathFrame = EngineLoop.frameCount;
        // The inner webs at 470 and 530 go 10 frames after the hit and the outer ones at 410 and
        // 590 after 30; the weak points hold at y 430 until the outer webs are gone.
        TestStage.RunUntil(() => !webs[0].gameObject.activeSelf);
        Assert.Equal(deathFrame + 10, EngineLoop.frameCount);
        Assert.Equal(new[] { false, false, true, true }, webs.Select(w => w.gameObject.activeSelf));
        AssertBurst(8, 0, 2);
        Assert.All(points, p => Assert.Equal(430, p.position.y));
        TestStage.RunUntil(() => !webs[2].gameObject.activeSelf && !webs[3].gameObject.activeSelf);
        Assert.Equal(deathFrame + 30, EngineLoop.frameCount);
        Assert.All(points, p => Assert.True(p.position.y < 430));
        TestStage.RunUntil(() => !boss.gameObject.activeSelf);
        // The three scriptedBreakOnly blocks have gone inactive by the time the boss does, while
        // the block at 380 is still active.
        Assert.Equal(new[] { false, false, false, true }, floor.Select(b => b.gameObject.activeSelf));
        // Bursts on the third frame its weak point (bottom -40) is in the floor (top 0), falling faster by 0.25 a frame.
        Assert.InRange(boss.position.y, 40 + 3 * boss.velocity.y + 0.75f, 40 + 2 * boss.velocity.y + 0.25f);
        // Counts only the debris pieces that carry a sprite.
        Assert.Equal((5, 19), (Count(ItemCrystal.classID), TestStage.InPlay<Debris>(Debris.classID).Count(d => d.debrisSprite != null)));
        Assert.True(boss.head == null && boss.rightEar[2] == null);
    }

    [Fact]
    public void DrakeFly()
    {
        TestStage.New();
        TestStage.Floor(500, -40, 200);
        TestStage.Player(350, 0).invincibilityTime = 10000;
        // Fly a starts at x 200, left of the player at 350, and fly b starts at 500, to the
        // player's right.
        DrakeFly[] flies = new[] { 200f, 500f }.Select(x => TestStage.Place<DrakeFly>(x, 0)).ToArray();
        foreach (DrakeFly fly in flies)
        {
            fly.flySpeed = 2;
            fly.flyHeight = 10;
            fly.flyRange = 120;
            fly.body = TestStage.Parts("FlyBody", 3);
            fly.bodySpacing = 16;
            fly.shotVelocityX = 4;
            fly.shotVelocityY = -2;
            fly.hbWeakpoint = TestStage.Box(16, 16);
            fly.debrisSprites = TestStage.Sprites(4);
        }
        DrakeFly a = flies[0], b = flies[1];
        TestStage.Run(3);
        // After three frames fly a has left one Dust left of the player, at 200 - 24 = 176, moving
        // at (-1.2, -0.6).
        Dust dust = TestStage.InPlay<Dust>(Dust.classID).Single(d => d.position.x < 350);
        Assert.Equal(176, dust.position.x);
        Assert.Equal(new Vector2(-1.2f, -0.6f), dust.velocity);
        TestStage.Run(49);
        // Only fly a's shots are counted: ten within 52 frames, each at (-4, -2), which is
        // shotVelocityX 4 with x negated and shotVelocityY -2.
        var shots = TestStage.InPlay<ProjectileBasic>(ProjectileBasic.classID).Where(s => s.parentObject == a).ToList();
        Assert.Equal(10, shots.Count);
        Assert.All(shots, s => Assert.Equal(new Vector2(-4, -2), s.velocity));
        // body[2] trails at 48, three times bodySpacing 16; after the turn it sits at -48 with
        // localScale.x 1.
        Assert.Equal(48, a.body[2].xOffset);
        TestStage.RunUntil(() => a.direction == FPDirection.FACING_RIGHT);
        // Fly a turns to face right at x 78 and, 48 frames later, is still within 10 of y 0.
        Assert.Equal(78, a.position.x);
        TestStage.Run(48);
        Assert.Equal(-48, a.body[2].xOffset);
        Assert.Equal(1, a.body[2].transform.localScale.x);
        Assert.InRange(a.position.y, -10, 10);

        FPPlayer[] attackers = flies.Select(f => TestStage.Attacker(f.position.x, f.position.y)).ToArray();
        TestStage.Run(1);
        foreach (FPPlayer attacker in attackers) FPStage.DestroyStageObject(attacker);
        // Fly a's body parts are let go on the hit frame: each has detachFromParent set and no
        // parentObject.
        Assert.All(a.body, part => Assert.True(part.detachFromParent && part.parentObject == null));
        float koY = a.position.y, minY = koY;
        TestStage.RunUntil(() => !b.gameObject.activeSelf);
        // Fly b finishes first while fly a is still active.
        Assert.True(a.gameObject.activeSelf);
        AssertBurst(4, 3, 1);
        // minY tracks fly a's lowest point until it deactivates: it sinks 21 below its height at
        // the hit, and is last seen between y 100 and 108.
        TestStage.RunUntil(() => (minY = Mathf.Min(minY, a.position.y)) < 0 && !a.gameObject.activeSelf);
        Assert.Equal(koY - 21, minY, 3);
        Assert.InRange(a.position.y, 100, 108);
        Assert.Equal(3, Count(ItemCrystal.classID));
    }

    [Fact]
    public void Flamingo()
    {
        TestStage.New(0);
        TestStage.Player(500, 100).invincibilityTime = 10000;
        // The bird stands at x 300 with the player to its right at 500.
        Flamingo bird = TestStage.Place<Flamingo>(300, 100);
        FPChildSprite part = TestStage.Prefab<FPChildSprite>("FlamingoPart");
        bird.shoulderSprite = bird.frontLegSpriteA = bird.frontLegSpriteB = bird.frontLegSpriteC = bird.frontLegSpriteD = part;
        bird.backLegSpriteA = bird.backLegSpriteB = bird.backLegSpriteC = bird.backLegSpriteD = part;
        bird.frontLegSpriteDFrames = bird.backLegSpriteDFrames = TestStage.Sprites(3);
        bird.walkSpeed = 10;
        bird.walkFrequency = 10;
        bird.maxStep = 540;
        bird.weaponCountdown = 2;
        bird.hbWeakpoint = TestStage.Box(16, 24);
        bird.debrisSprites = TestStage.Sprites(4);
        TestStage.Run(2);
        // The shoulder sprite starts hidden and is shown from the frame the bird turns to face
        // right, frame 11, while still at x 300.
        Assert.False(bird.shoulderSprite.childSprite.enabled);
        TestStage.RunUntil(() => bird.direction == FPDirection.FACING_RIGHT);
        Assert.Equal(11, EngineLoop.frameCount);
        Assert.True(bird.shoulderSprite.childSprite.enabled);
        Assert.Equal(300, bird.position.x);
        // The first ChargeBeam appears on frame 61, when walkStep has reached targetStep 360 and
        // the bird is at x 156 facing right.
        TestStage.RunUntil(() => Count(ChargeBeam.classID) == 1);
        Assert.Equal(61, EngineLoop.frameCount);
        Assert.Equal(new Vector2(360, 360), new Vector2(bird.targetStep, bird.walkStep));
        Assert.Equal(156, bird.position.x);
        Assert.Equal(FPDirection.FACING_RIGHT, bird.direction);
        ChargeBeam beam = TestStage.InPlay<ChargeBeam>(ChargeBeam.classID)[0];
        FPChildSprite foot = bird.frontLegSpriteD;
        // The beam starts at the front foot, frontLegSpriteD, whose yOffset is above
        // frontLegSpriteC's, and then moves 8 a frame in the facing direction.
        Assert.True(foot.yOffset > bird.frontLegSpriteC.yOffset);
        Assert.Equal(bird.position + new Vector2(foot.xOffset, foot.yOffset), beam.position);
        Assert.Equal(FPDirection.FACING_RIGHT, beam.direction);
        float beamX = beam.position.x;
        TestStage.Run(1);
        Assert.Equal(beamX + 8, beam.position.x);

        FPPlayer attacker = TestStage.Attacker(bird.position.x, bird.position.y);
        TestStage.Run(1);
        FPStage.DestroyStageObject(attacker);
        // koFrame is taken right after the hit frame, and the bird goes inactive exactly 10 frames
        // later.
        int koFrame = EngineLoop.frameCount;
        TestStage.RunUntil(() => !bird.gameObject.activeSelf);
        Assert.Equal(koFrame + 10, EngineLoop.frameCount);
        AssertBurst(4, 3, 2);
        Assert.True(bird.shoulderSprite == null && bird.backLegSpriteD == null);
    }
}
