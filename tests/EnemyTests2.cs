/*
 * Drives five enemy types on a test stage frame by frame and checks their movement, attacks,
 * spawned objects and knock-out behaviour. Each test builds a fresh stage, places a player and the
 * enemy, and wires the enemy's sprites and hitboxes by hand. It then steps frames with Run or
 * RunUntil and asserts against values worked out for exact frames. Because of that, the order and
 * length of the Run calls, and the EngineLoop.frameCount checks, depend on each other. State and
 * Deg are the shared helpers every assertion leans on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests2
{
    /// <summary>
    /// Gives null when no state delegate is set, otherwise the name of the method it points at,
    /// such as "State_Spin". Waits compare by this string, so renaming a state method stalls every
    /// RunUntil that names it.
    /// </summary>
    static string State(FPBaseEnemy enemy)
    {
        return enemy.state == null ? null : enemy.state.Method.Name;
    }

    /// <summary>
    /// Converts degrees to radians for Mathf's trig functions. For example, Deg(90) is about
    /// 1.5708, so Mathf.Cos(Deg(90)) is effectively 0.
    /// </summary>
    static float Deg(float degrees)
    {
        return degrees * Mathf.Deg2Rad;
    }

    [Fact]
    public void LineCutter()
    {
        // A new stage per test keeps objects from earlier tests out of the InPlay counts.
        TestStage.New();
        FPPlayer player = TestStage.Player(220, 50);
        LineCutter cutter = TestStage.Place<LineCutter>(200, 0);
        cutter.angle = 90;
        // With the angle change delay of 36, the cutter holds 90 and then heads toward 0, as
        // traced in the comment before the assertions below.
        cutter.targetAngle = new float[] { 90, 90, 0 };
        cutter.timeBeforeAngleChange = 36;
        cutter.duration = 60;
        cutter.detectionRange = new Vector2(64, 96);
        cutter.detectionOffset = new Vector2(0, 64);
        cutter.hbBlock = TestStage.Box(16, 16);
        cutter.faceSprite = TestStage.Prefab<FPChildSprite>("CutterFace");
        cutter.tailSprites = TestStage.Parts("CutterTail", 3);
        cutter.bladeSprites = TestStage.Sprites(2);
        TestStage.RunUntil(() => State(cutter) == "State_Spin");
        // 6 straight up at 90 for 36, then turning toward 0 by 5 a frame: 85, 80, 75, 70.
        Assert.Equal(70, cutter.angle);
        // x gains nothing during the straight climb because cos 90 is 0. Only the 85, 80 and 75
        // headings add 6·cos each; the turn to 70 lands on the frame the state becomes State_Spin,
        // so that step adds no movement.
        Assert.Equal(200 + 6 * (Mathf.Cos(Deg(85)) + Mathf.Cos(Deg(80)) + Mathf.Cos(Deg(75))), cutter.position.x, 3);
        // y is the 36 climbed straight up plus 6·sin of each of the same three headings, which
        // comes to about 53.7.
        Assert.Equal(36 + 6 * (Mathf.Sin(Deg(85)) + Mathf.Sin(Deg(80)) + Mathf.Sin(Deg(75))), cutter.position.y, 3);
        Assert.Equal(7, TestStage.InPlay<Glass>(Glass.classID).Count);
        // Saved because the expected knockback direction is measured from where the spin started,
        // not from the cutter's current position.
        Vector2 spinAt = cutter.position;
        TestStage.RunUntil(() => player.health < 10, 3);
        // Vector2.Angle returns an unsigned angle in degrees, so the expected knockback uses the
        // size of the angle from the spin point to the player's start, converted to radians.
        float hitAngle = Deg(Vector2.Angle(Vector2.right, new Vector2(220, 50) - spinAt));
        // Starting from 10, a single hit is expected to cost 0.2.
        Assert.Equal(9.8f, player.health);
        // Knockback is 5 along that angle, pointing back from the player toward the spin point.
        Assert.Equal(Mathf.Cos(hitAngle) * -5, player.hurtKnockbackX, 4);
        // The vertical part gets an extra 3 on top of the -5·sin component.
        Assert.Equal(Mathf.Sin(hitAngle) * -5 + 3, player.hurtKnockbackY, 4);
        TestStage.RunUntil(() => State(cutter) == "State_Default");
        Assert.Equal(new Vector2(200, 0), cutter.position);
        Assert.Equal(90, cutter.angle);
        // After the run the cutter is back at its start at (200, 0), facing 90.
        Assert.All(cutter.tailSprites, t => Assert.True(t.xOffset == 0 && t.yOffset == 0));   // every dropped segment dug back in
        // Clearing the player's state and putting it back at its starting spot means the only
        // thing delaying a second spin is the cutter itself. It stays in State_Default for 50
        // frames and enters State_Appear on the 51st.
        player.state = null;
        player.position = new Vector2(220, 50);
        TestStage.Run(50);
        Assert.Equal("State_Default", State(cutter));
        TestStage.Run(1);
        Assert.Equal("State_Appear", State(cutter));
        TestStage.RunUntil(() => cutter.hbAttack.enabled);   // the second spin's blade blocks too
        // Gives the player an attack box that overlaps the cutter so DamageCheck runs while the
        // blade box is enabled; the expected result is 3.
        player.hbAttack = TestStage.Box(16, 16);
        player.position = cutter.position;
        Assert.Equal(3, cutter.DamageCheck());
    }

    [Fact]
    public void Macer()
    {
        TestStage.New();
        // The player sits 100 below and 100 to the left, so after 20 frames the macer has turned
        // to face left.
        TestStage.Player(0, -100);
        Macer macer = TestStage.Place<Macer>(100, 0);
        macer.direction = FPDirection.FACING_RIGHT;
        macer.chainSprites = TestStage.Parts("MacerChain", 3);
        macer.spikeballSprite = TestStage.Prefab<MacerBall>("MacerSpikeball");
        macer.hbWeakpoint = TestStage.Box(16, 16);
        macer.debrisSprites = TestStage.Sprites(4);
        TestStage.Run(20);
        Assert.Equal(FPDirection.FACING_LEFT, macer.direction);
        // Links at 12, 24 and 36 out, the ball at 60, mirrored to the left.
        FPChildSprite[] chain = macer.chainSprites;
        // Chain links are evenly spaced, so the third is three times the first. The ball sits at
        // five link spacings, which is 60 when the first link is at 12.
        Assert.Equal(3 * chain[0].xOffset, chain[2].xOffset, 3);
        Assert.Equal(100 + 5 * chain[0].xOffset, macer.spikeballSprite.position.x, 3);
        Assert.Equal(-4, macer.spikeballSprite.position.y);
        // Exactly one Warning exists at this point; it belongs to the macer and lasts 90 frames.
        Warning warned = TestStage.InPlay<Warning>(Warning.classID).Single();
        Assert.Same(macer, warned.parentObject);
        Assert.Equal(90, warned.duration);
        // A ball counts as thrown once its parentObject is null, which separates it from the one
        // still on the chain.
        TestStage.RunUntil(() => TestStage.InPlay<MacerBall>(MacerBall.classID).Any(b => b.parentObject == null));
        MacerBall thrown = TestStage.InPlay<MacerBall>(MacerBall.classID).Single(b => b.parentObject == null);
        Assert.Equal(6, thrown.velocity.y);
        // The throw goes left at 6 upward, with an x speed between -7 and -7·cos 36, roughly
        // -5.66.
        Assert.InRange(thrown.velocity.x, -7, -7 * Mathf.Cos(Deg(36)));
        Assert.Equal(-4, thrown.position.y);
        TestStage.Run(1);
        // One frame later the vertical speed drops by 0.5, from 6 to 5.5.
        Assert.Equal(5.5f, thrown.velocity.y);              // under shotGravity
        // The thrown ball gets a Warning of its own lasting 200 frames, separate from the macer's
        // 90-frame one.
        Assert.Equal(200, TestStage.InPlay<Warning>(Warning.classID).Single(w => w.parentObject == thrown).duration);
        // The held ball's renderer is off while a ball is in flight. The wait below ends when it
        // shows again.
        Assert.False(macer.spikeballSprite.GetComponent<SpriteRenderer>().enabled);
        TestStage.RunUntil(() => macer.spikeballSprite.GetComponent<SpriteRenderer>().enabled);
        // This attacker is expected to leave the macer frozen. It is removed after two frames so
        // it can't strike again.
        FPPlayer freezer = TestStage.Attacker(100, 0, 1, true);
        TestStage.Run(2);
        FPStage.DestroyStageObject(freezer);
        Assert.True(macer.frozen);
        Assert.All(chain, c => Assert.Same(macer, c.parentObject));     // keeps chain and ball while encased
        // Being frozen must end within 130 frames. After that the macer swings and throws once
        // more before the knock-out.
        TestStage.RunUntil(() => !macer.frozen, 130);
        TestStage.RunUntil(() => !macer.spikeballSprite.GetComponent<SpriteRenderer>().enabled);  // swings and throws again
        TestStage.RunUntil(() => macer.spikeballSprite.GetComponent<SpriteRenderer>().enabled);
        // A plain attack on the body knocks the macer out. Its ball sprite is destroyed and a free
        // ball is dropped at y -4, falling under the same 6 then 5.5 speeds as a throw.
        TestStage.Attacker(100, 0);
        TestStage.Run(1);
        Assert.True(macer.spikeballSprite == null);
        MacerBall dropped = TestStage.InPlay<MacerBall>(MacerBall.classID).Single(b => b.position.y == -4);
        Assert.Equal(6, dropped.velocity.y);
        TestStage.Run(1);
        Assert.Equal(5.5f, dropped.velocity.y);
        Assert.All(chain, c => Assert.True(c.detachFromParent && c.parentObject == null));
        // The macer deactivates within 11 frames, leaving one Debris per debris sprite (4) and a
        // single Explosion.
        TestStage.RunUntil(() => !macer.gameObject.activeSelf, 11);
        Assert.Equal(4, TestStage.InPlay<Debris>(Debris.classID).Count);
        Assert.Single(TestStage.InPlay<Explosion>(Explosion.classID));
    }

    [Fact]
    public void Pendurum()
    {
        // The player starts 70 below the pendulum's pivot, inside the ball's swing.
        TestStage.New(-200);
        FPPlayer player = TestStage.Player(100, -70);
        player.onGround = true;
        Pendurum pendurum = TestStage.Place<Pendurum>(100, 0);
        pendurum.patrolWidth = 32;
        pendurum.patrolSpeedX = 2;
        pendurum.childEye = TestStage.Prefab<FPChildSprite>("PendurumEye");
        pendurum.childBall = TestStage.Prefab<FPChildSprite>("PendurumBall");
        pendurum.lineBack = Resources.Load<LineRenderer>("PendurumLineBack");
        pendurum.lineFront = Resources.Load<LineRenderer>("PendurumLineFront");
        pendurum.ballDistance = 40;
        pendurum.ballAmplitude = 30;
        pendurum.ballSpeed = 4;
        pendurum.hbWeakpoint = TestStage.Box(16, 16);
        pendurum.debrisSprites = TestStage.Sprites(4);
        // The first hit must land within 10 frames and costs 0.5, producing one HitSpark.
        TestStage.RunUntil(() => player.health < 10, 10);
        Assert.Equal(9.5f, player.health);
        Assert.Single(TestStage.InPlay<HitSpark>(HitSpark.classID));
        TestStage.Run(12);                                  // knocked off the ground, it comes back down
        float high = player.position.y;
        TestStage.Run(1);
        Assert.True(player.position.y < high);
        Assert.Equal(player.State_Hurt, player.state);
        TestStage.Run(10);
        FPChildSprite ball = pendurum.childBall;
        // The expected swing angle uses frameCount - 1 as the frame index, with ballSpeed 4 and
        // ballAmplitude 30, matching the values set above.
        float swing = Mathf.Sin(Deg(4 * (EngineLoop.frameCount - 1)) + 90) * 30;
        // The ball hangs ballDistance 40 from the pivot along the swing angle. The extra -30 on y
        // shifts it below.
        Assert.Equal(Mathf.Sin(Deg(swing)) * 40, ball.xOffset, 3);
        Assert.Equal(Mathf.Cos(Deg(swing)) * -40 - 30, ball.yOffset, 3);
        // The patrol offset grows by patrolSpeedX, 2 per frame. x then moves sinusoidally by up to
        // patrolWidth 32 around the start at 100.
        Assert.Equal(2 * (EngineLoop.frameCount - 1), pendurum.patrolOffsetX);
        Assert.Equal(100 + Mathf.Sin(Deg(pendurum.patrolOffsetX)) * 32, pendurum.position.x, 3);
        // The body's y is half of the ball's yOffset plus 40.
        Assert.Equal((ball.yOffset + 40) * 0.5f, pendurum.position.y, 4);
        TestStage.Attacker(100, -15);
        TestStage.Run(1);
        // The x at the moment of the knock-out is kept: the body then only falls, ending between
        // -186 and -176 without drifting sideways.
        float koX = pendurum.position.x;
        // The knock-out releases the ball and destroys both line renderers at once. Deactivation
        // leaves 4 Debris, 3 crystals and no eye.
        Assert.True(ball.detachFromParent && ball.parentObject == null);
        Assert.True(pendurum.lineBack == null && pendurum.lineFront == null);
        TestStage.RunUntil(() => !pendurum.gameObject.activeSelf);
        Assert.Equal(koX, pendurum.position.x);
        Assert.InRange(pendurum.position.y, -186, -176);
        Assert.Equal(4, TestStage.InPlay<Debris>(Debris.classID).Count);
        Assert.Equal(3, TestStage.InPlay<ItemCrystal>(ItemCrystal.classID).Count);
        Assert.True(pendurum.childEye == null);
    }

    [Fact]
    public void Torcher()
    {
        TestStage.New(0);
        Torcher torcher = TestStage.Place<Torcher>(100, 60);
        torcher.angle = 30;
        torcher.shotVelocityX = 4;
        torcher.baseSprite = TestStage.Prefab<FPChildSprite>("TorcherBase");
        torcher.gunSprite = TestStage.Prefab<FPChildSprite>("TorcherGun");
        torcher.headFrames = torcher.baseFrames = torcher.gunFrames = TestStage.Sprites(2);
        torcher.hbWeakpoint = TestStage.Box(16, 16);
        torcher.debrisSprites = TestStage.Sprites(4);
        TestStage.Run(20);
        // shootTimer 79: rocks by sin(79 * 12) * 1.5 along the normal of its 30 degree mount.
        Assert.Equal(Mathf.Sin(Deg(79 * 12)) * 1.5f, torcher.offset.y, 4);
        Assert.Equal(100 - Mathf.Sin(Deg(30)) * torcher.offset.y, torcher.position.x, 4);
        Assert.Equal(60 + Mathf.Cos(Deg(30)) * torcher.offset.y, torcher.position.y, 4);
        // The base sprite is offset by the opposite amount, so the base stays still while the body
        // rocks.
        Assert.Equal(-torcher.offset.y, torcher.baseSprite.yOffset);
        TestStage.RunUntil(() => State(torcher) == "State_Shooting");
        // Shooting runs from frame 32 to frame 93 and fires 15 shots in that span.
        Assert.Equal(32, EngineLoop.frameCount);
        TestStage.RunUntil(() => State(torcher) == "State_Default");
        Assert.Equal(93, EngineLoop.frameCount);
        var shots = TestStage.InPlay<ProjectileBasic>(ProjectileBasic.classID);
        Assert.Equal(15, shots.Count);
        for (int i = 0; i < shots.Count; i++)
        {
            // Shots alternate direction along the mount: even-indexed shots go (cos 30, sin 30)·4
            // and odd-indexed ones go the opposite way.
            float sign = i % 2 == 0 ? 1 : -1;
            Assert.Equal(sign * Mathf.Cos(Deg(30)) * 4, shots[i].velocity.x, 4);
            Assert.Equal(sign * Mathf.Sin(Deg(30)) * 4, shots[i].velocity.y, 4);
        }
        // The base's world position is recorded so the test can confirm it stays put through the
        // knock-out, while the gun sprite is destroyed.
        Vector3 basePosition = torcher.baseSprite.transform.position;
        TestStage.Attacker(torcher.position.x, torcher.position.y);
        TestStage.RunUntil(() => !torcher.gameObject.activeSelf, 30);
        Assert.Equal(basePosition, torcher.baseSprite.transform.position);
        Assert.True(torcher.gunSprite == null);
        var crystals = TestStage.InPlay<ItemCrystal>(ItemCrystal.classID);
        Assert.Equal(3, crystals.Count);
        for (int i = 0; i < 3; i++)
        {
            // Crystals fan out at 55, 90 and 125 degrees with speed 5; for example, i = 1 gives
            // velocity (0, 5).
            Assert.Equal(Mathf.Cos(Deg(55 + 35 * i)) * 5, crystals[i].velocity.x, 4);
            Assert.Equal(Mathf.Sin(Deg(55 + 35 * i)) * 5, crystals[i].velocity.y, 4);
        }
        Assert.Equal(4, TestStage.InPlay<Debris>(Debris.classID).Count);
        Assert.Single(TestStage.InPlay<Explosion>(Explosion.classID));
    }

    [Fact]
    public void TowerCannon()
    {
        TestStage.New(0);
        TowerCannon cannon = TestStage.Place<TowerCannon>(100, 60);
        cannon.shotsToFire = 3;
        cannon.health = 2;
        // The weak point spans y 16 to 32 above the cannon. An attack box at y -20 after landing
        // at y 0 therefore reaches only the block box.
        cannon.hbWeakpoint = new FPHitBox { left = -8, right = 8, bottom = 16, top = 32, enabled = true };
        cannon.hbBlock = TestStage.Box(16, 16);
        cannon.sfxBlock = Resources.Load<AudioClip>("CannonBlock");
        TestStage.RunUntil(() => cannon.onGround);
        Assert.Equal(0, cannon.position.y);
        // An attack on the shield only: no damage, no flash, the block sound.
        FPPlayer attacker = TestStage.Attacker(100, -20);
        TestStage.Run(1);
        Assert.Equal(2, cannon.health);
        Assert.Equal(0, cannon.invincibility);
        Assert.NotSame(FPResources.material[1], cannon.GetComponent<SpriteRenderer>().material);
        // The second FPAudio source playing shows the block sound started, even though health,
        // invincibility and the hit-flash material are untouched.
        Assert.True(UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.name == "FPAudio").ElementAt(1).isPlaying);
        // Moving the attacker far away lets the cannon run its firing cycle undisturbed.
        attacker.position = new Vector2(2000, 2000);
        TestStage.RunUntil(() => cannon.direction == FPDirection.FACING_RIGHT);
        Assert.Equal(52, EngineLoop.frameCount);
        TestStage.Run(31);
        Assert.Equal("State_Default", State(cannon));
        var shots = TestStage.InPlay<ProjectileBasic>(ProjectileBasic.classID);
        Assert.Equal(3, shots.Count);
        // All three shots start at height 16, travel right at 7 per frame and stay parented to the
        // cannon.
        Assert.All(shots, s => Assert.True(s.velocity == new Vector2(7, 0) && s.position.y == 16 && s.parentObject == cannon));
        Assert.All(shots, s => Assert.Equal(FPExplodeType.WHITEBURST, s.explodeType));
        // Consecutive shots are 42 apart, six frames of travel at 7, so the first shot fired has
        // gone furthest.
        Assert.Equal(new float[] { 231, 189, 147 }, shots.Select(s => s.position.x));
        // The cannon turns back left at frame 134 without firing more, and its height stays at 0.
        TestStage.RunUntil(() => cannon.direction == FPDirection.FACING_LEFT);
        Assert.Equal(134, EngineLoop.frameCount);
        Assert.Equal(3, TestStage.InPlay<ProjectileBasic>(ProjectileBasic.classID).Count);
        Assert.Equal(0, cannon.position.y);
    }

    [Theory]
    [InlineData(FPDirection.FACING_RIGHT)]
    [InlineData(FPDirection.FACING_LEFT)]
    public void Traumagotcha(FPDirection facing)
    {
        float s = facing == FPDirection.FACING_RIGHT ? 1 : -1;   // the run mirrored about x 200
        TestStage.New();
        // The player starts 66 from x 200 on the side the drone is not facing. In the left-facing
        // run, every expected x flips the same way through s.
        FPPlayer player = TestStage.Player(200 - 66 * s, 60);
        Traumagotcha drone = TestStage.Place<Traumagotcha>(200, 100);
        drone.patrolWidth = 200;
        drone.patrolHeight = 8;
        drone.direction = facing;
        drone.childOrb = TestStage.Parts("TraumaOrb", 4);
        drone.childLaser = TestStage.Parts("TraumaLaser", 2);
        drone.hbLaser = new FPHitBox[2];
        drone.targetCoordinates = new Vector2[] { new Vector2(0, 40), new Vector2(0, -40) };
        drone.orbSpriteOn = Resources.Load<Sprite>("OrbOn");
        drone.hbWeakpoint = TestStage.Box(16, 16);
        TestStage.Run(11);
        // After 11 frames the drone has moved 20 in its facing direction and bobbed by sin 27°
        // times patrolHeight 8.
        Assert.Equal(200 + 20 * s, drone.position.x);
        Assert.Equal(100 + Mathf.Sin(Deg(27)) * 8, drone.position.y, 4);
        TestStage.RunUntil(() => State(drone) == "State_Shooting");
        // Shooting begins at frame 52, 102 along the patrol, with the facing unchanged.
        Assert.Equal(52, EngineLoop.frameCount);
        Assert.Equal(200 + 102 * s, drone.position.x);
        Assert.Equal(facing, drone.direction);
        TestStage.Run(40);
        // The orbs are copied out because the drone nulls its own childOrb slots on death, and the
        // test still checks them afterwards.
        FPChildSprite[] orbs = (FPChildSprite[])drone.childOrb.Clone();
        for (int i = 0; i < 4; i++)
        {
            // Each orb has settled 60 to one side of the player, alternating by index. It is 40
            // above or below the player's y of 60, matching targetCoordinates.
            Assert.Equal(player.position.x + (i % 2 == 0 ? -60 : 60), orbs[i].transform.position.x, 3);
            Assert.Equal(60 + (i < 2 ? 40 : -40), orbs[i].transform.position.y, 3);
        }
        Assert.All(drone.childLaser, l => Assert.True(l.childSprite.enabled));
        TestStage.Run(40);
        // After another 40 frames both laser hitboxes are on and the orbs show orbSpriteOn, but no
        // damage has landed yet.
        Assert.All(drone.hbLaser, h => Assert.True(h.enabled));
        Assert.All(orbs, o => Assert.Same(drone.orbSpriteOn, o.childSprite.sprite));
        Assert.Equal(10, player.health);
        TestStage.Run(28);
        // Both lasers sweep onto the player in the same frame: one each.
        Assert.Equal(8, player.health);
        // A hit on the body moves the drone to State_Death. Its lasers are destroyed, its orb
        // slots nulled and each orb detached.
        TestStage.Attacker(drone.position.x, drone.position.y);
        TestStage.Run(1);
        Assert.Equal("State_Death", State(drone));
        Assert.All(drone.childLaser, l => Assert.True(l == null));
        Assert.All(drone.childOrb, o => Assert.Null(o));
        Assert.All(orbs, o => Assert.True(o.detachFromParent && o.parentObject == null));
        // Each detached orb's x speed is within 2 of half the drone's x speed at death.
        Assert.All(orbs, o => Assert.InRange(o.velocity.x, drone.velocity.x * 0.5f - 2, drone.velocity.x * 0.5f + 2));
    }
}
