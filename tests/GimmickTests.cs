/*
 * Checks stage gimmicks against exact frame-by-frame results: bar lifts, bushes, drawbridge
 * levers, falling logs, trains, breakable plant blocks, fall triggers, bells and boss alert zones.
 * Each test builds a new stage and places the gimmick and its players. Often a second player is
 * parked at -500, out of reach, to be moved in later. Players are moved by writing position
 * directly, and setting state to null makes a hanging player let go. Later assertions depend on
 * how many frames the earlier Run calls used.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GimmickTests
{
    [Fact]
    public void BarLift_CarriesHangingPlayerAndHandsOnItsLastMove()
    {
        TestStage.New();
        // Falling at 2 per frame from 20 below the bar, this player is caught within one frame.
        FPPlayer first = TestStage.Player(10, 80);
        first.velocity = new Vector2(0, -2);
        FPPlayer second = TestStage.Player(-500, 0);
        BarLift bar = TestStage.Place<BarLift>(0, 100);
        bar.barDimensions = TestStage.Box(40, 8);
        bar.endPoint = new Vector2(200, -40);
        bar.liftSpeed = 0.01f;
        bar.wheel = TestStage.Place<FPChildSprite>(0, 100);

        TestStage.Run(1);
        Assert.Equal(first.State_Hanging, first.state);
        // Catching snaps the player to the bar's x and 24 below it, regardless of the 10 it was
        // off to the side.
        Assert.Equal(new Vector2(0, 76), first.position);
        Assert.True(first.hangingLeftEdge && first.hangingRightEdge);

        // endPoint is measured from the bar's start. The bar travels the straight line toward
        // (200, 60), so y falls by 0.2 for each unit of x; at x 50, y is 90.
        TestStage.RunUntil(() => bar.position.x > 50, 100);
        Assert.Equal(100 - bar.position.x * 0.2f, bar.position.y, 3);
        Assert.Equal(new Vector2(bar.position.x, bar.position.y - 24), first.position);
        Vector2 before = bar.position;
        // Clearing the state releases the hold. On that frame the player gets 0.625 times the
        // bar's last step as velocity.
        first.state = null;
        TestStage.Run(1);
        Vector2 lastMove = bar.position - before;
        Assert.True(lastMove.x > 1 && lastMove.y < -0.2f);
        Assert.Equal(lastMove * 0.625f, first.velocity);

        // With no one hanging on, the bar goes back to its start and stays there.
        first.position = new Vector2(-500, 0);
        TestStage.RunUntil(() => bar.position == new Vector2(0, 100), 300);
        TestStage.Run(10);
        Assert.Equal(new Vector2(0, 100), bar.position);

        second.position = new Vector2(-10, 80);
        second.velocity = new Vector2(0, -2);
        TestStage.RunUntil(() => bar.position == new Vector2(200, 60), 300);
        // The second rider is carried the whole way to the end, 24 below (200, 60). The wheel has
        // turned to 320 by then.
        Assert.Equal(new Vector2(200, 36), second.position);
        Assert.Equal(320, bar.wheel.angle);
    }

    [Fact]
    public void Bush_FastPlayerThrowsFiveLeavesAndSwaysSlowPlayerDoesNothing()
    {
        TestStage.New();
        FPPlayer slow = TestStage.Player(0, 0);
        // A speed of 1 is too slow: five frames of contact throw no leaves.
        slow.velocity = new Vector2(1, 0);
        FPPlayer fast = TestStage.Player(-500, 0);
        Bush bush = TestStage.Place<Bush>(0, 0);
        bush.hbTouch = TestStage.Box(16, 32);

        TestStage.Run(5);
        Assert.Empty(TestStage.InPlay<FallingLeaf>(FallingLeaf.classID));

        fast.position = new Vector2(0, 0);
        // At ground speed 8, one frame of contact throws five leaves at once.
        fast.groundVel = 8;
        TestStage.Run(1);
        var leaves = TestStage.InPlay<FallingLeaf>(FallingLeaf.classID);
        Assert.Equal(5, leaves.Count);
        // The first leaf appears 12·cos 30 to the right at height 54, and the fifth is its mirror
        // to the left. Their floating speeds are half those offsets in x, with 2.5 upward.
        Assert.Equal(12 * Mathf.Cos(30 * Mathf.Deg2Rad), leaves[0].position.x, 3);
        Assert.Equal(54, leaves[0].position.y, 3);
        Assert.Equal(-12 * Mathf.Cos(30 * Mathf.Deg2Rad), leaves[4].position.x, 3);
        Assert.Equal(6 * Mathf.Cos(30 * Mathf.Deg2Rad), leaves[0].floatingSpeed.x, 3);
        Assert.Equal(2.5f, leaves[0].floatingSpeed.y, 3);

        fast.position = new Vector2(-500, 0);
        TestStage.Run(2);
        // Two frames after the throw, the bush has tipped to -7.75·sin 10°. Forty frames later it
        // has settled back to 0 with no further leaves.
        Assert.Equal(-7.75f * Mathf.Sin(10 * Mathf.Deg2Rad), bush.angle, 3);
        TestStage.Run(38);
        Assert.Equal(0, bush.angle);
        Assert.Equal(5, TestStage.InPlay<FallingLeaf>(FallingLeaf.classID).Count);
    }

    [Fact]
    public void Drawbridge_EachPullOfTheLeverTurnsTheBridge()
    {
        TestStage.New();
        FPPlayer first = TestStage.Player(0, 72);
        first.velocity = new Vector2(0, -2);
        FPPlayer second = TestStage.Player(-500, 0);
        DrawbridgeLever lever = TestStage.Place<DrawbridgeLever>(0, 100);
        lever.barDimensions = TestStage.Box(40, 8);
        Drawbridge bridge = TestStage.Place<Drawbridge>(300, 0);
        bridge.parentLever = lever;
        bridge.angleChange = 90;

        TestStage.Run(1);
        float lowest = 100;
        // The lowest lever height is tracked during the pull: the bar dips to between 60 and 60.25
        // and rests at 60.2 while the bridge turns to 90.
        TestStage.RunUntil(() => { lowest = Mathf.Min(lowest, lever.position.y); return bridge.angle == 90; }, 100);
        Assert.Equal(first.State_Hanging, first.state);
        Assert.InRange(lowest, 60, 60.25f);
        TestStage.Run(10);
        Assert.Equal(90, bridge.angle);
        Assert.Equal(60.2f, lever.position.y, 3);
        Assert.Equal(60 - 8 - first.hbTouch.top, first.position.y);    // 8 under the sunk bar's catch line

        // When the player lets go, the lever returns to 100 but the bridge keeps its 90.
        first.state = null;
        first.position = new Vector2(-500, 0);
        TestStage.RunUntil(() => lever.position.y == 100, 60);
        TestStage.Run(5);
        Assert.Equal(90, bridge.angle);

        second.position = new Vector2(0, 72);
        second.velocity = new Vector2(0, -2);
        // A second pull by another player turns the bridge back to 0.
        TestStage.RunUntil(() => bridge.angle == 0, 100);
        Assert.Equal(second.State_Hanging, second.state);
        Assert.True(lever.position.y < 100);
    }

    [Fact]
    public void FallingLog_TopplesToEndAngleAsPlatformAndPincerBallKnocksScriptedLog()
    {
        TestStage.New();
        FPPlayer walker = TestStage.Player(0, 0);
        FPPlayer idle = TestStage.Player(400, 0);
        idle.onGround = true;
        FallingLog log = TestStage.Place<FallingLog>(0, 0);
        log.hbTouch = TestStage.Box(64, 32);
        log.endAngle = -90;
        log.direction = FPDirection.FACING_RIGHT;
        // The collider starts at 128 by 64. The log is expected to reshape it into a thin top
        // platform once it falls.
        BoxCollider2D collider = log.gameObject.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(128, 64);
        FallingLog scripted = TestStage.Place<FallingLog>(400, 0);
        scripted.hbTouch = TestStage.Box(64, 32);
        scripted.endAngle = 90;
        scripted.scriptedFallOnly = true;
        scripted.parentTree = new GameObject("Tree").AddComponent<WireTree>();
        BoxCollider2D scriptedCollider = scripted.gameObject.AddComponent<BoxCollider2D>();
        scriptedCollider.size = new Vector2(96, 48);
        ProtoPincerBall ball = TestStage.Place<ProtoPincerBall>(1000, 0);
        ball.hbTouch = TestStage.Box(16, 16);

        TestStage.Run(3);
        Assert.Equal("Untagged", log.tag);
        walker.onGround = true;
        TestStage.Run(1);
        // Once a player stands on ground touching the log, the log is tagged as a platform. Its
        // collider shrinks to a 16-high slab, offset 40 up.
        Assert.Equal("Terrain Platform", log.tag);
        Assert.Equal(new Vector2(0, 40), collider.offset);
        Assert.Equal(new Vector2(128, 16), collider.size);
        TestStage.Run(20);
        // The scripted log ignores the player, so its collider is still the full 96 by 48.
        Assert.Equal(new Vector2(96, 48), scriptedCollider.size);

        ball.position = new Vector2(400, 0);
        TestStage.Run(1);
        // The pincer ball touching it gets 5 frames of hit stun. The log drops its tree and
        // shrinks its collider to 16 high.
        Assert.Equal(5, ball.hitStun);
        Assert.True(scripted.parentTree == null);
        Assert.Equal(new Vector2(96, 16), scriptedCollider.size);

        TestStage.Run(150);
        // After 150 frames both logs lie at their endAngle.
        Assert.Equal(-90, log.angle);
        Assert.Equal(90, scripted.angle);
        Assert.False(walker.mustRotate);
        // Only a player whose ground collider is the log's own has mustRotate set, so the idle
        // player is unaffected.
        walker.colliderGround = collider;
        TestStage.Run(20);
        Assert.Equal(-90, log.angle);
        Assert.True(walker.mustRotate);
        Assert.False(idle.mustRotate);
    }

    [Fact]
    public void MovingTrain_RunsFromStartCarryingRiderThenParks()
    {
        TestStage.New();
        FPPlayer trigger = TestStage.Player(-300, 0);
        FPPlayer rider = TestStage.Player(-50, 80);
        MovingTrain train = TestStage.Place<MovingTrain>(100, 50);
        BoxCollider2D collider = train.gameObject.AddComponent<BoxCollider2D>();
        rider.colliderGround = collider;
        train.triggerStartX = 0;
        train.triggerEndX = 200;
        train.triggerShowX = 150;
        train.triggerHideX = 900;
        train.distanceToTravel = 1000;
        train.respawnDelay = 10;

        TestStage.Run(30);
        // Until a player enters the trigger span, the train waits at (-999, 999).
        Assert.Equal(new Vector2(-999, 999), train.position);

        trigger.position = new Vector2(100, 0);
        TestStage.RunUntil(() => train.position.x == 100, 15);
        TestStage.Run(10);
        // Spawned at x 100, the train stays at y 999 while the rider, not yet carried, remains at
        // -50.
        Assert.Equal(new Vector2(100, 999), train.position);
        Assert.Equal(-50, rider.position.x);
        TestStage.Run(1);
        Assert.Equal(new Vector2(120, 999), train.position);
        TestStage.Run(2);
        // Moving 20 per frame, from 120 to 140 to 160, it crosses triggerShowX 150 and drops to
        // its visible height of 50.
        Assert.Equal(new Vector2(160, 50), train.position);
        // The rider has moved 60, the three steps of 20, and reports a platform velocity of (20,
        // 0). The trigger player, not on the train, is untouched.
        Assert.Equal(10, rider.position.x);
        Assert.Equal(new Vector2(20, 0), rider.currentPlatformVelocity);
        Assert.Equal(new Vector2(0, 0), trigger.currentPlatformVelocity);
        Assert.Equal(100, trigger.position.x);

        TestStage.Run(38);
        // 38 more steps of 20 reach 920, past triggerHideX 900, so the train is back at y 999
        // while still moving right.
        Assert.Equal(new Vector2(920, 999), train.position);
        TestStage.RunUntil(() => train.position.x == -999, 20);
        Assert.Equal(999, train.position.y);
        // The train parks at -999, and the rider ends 1020 to the right of its start.
        Assert.Equal(970, rider.position.x);
    }

    [Fact]
    public void PlantBlock_BreaksOnAttackOrSpinningCutterAndRespawnsOutOfView()
    {
        TestStage.New();
        FPPlayer attacker = TestStage.Attacker(0, 0);
        FPPlayer digger = TestStage.Player(400, -300);
        PlantBlock block = TestStage.Place<PlantBlock>(0, 0);
        block.hbWeakpoint = TestStage.Box(24, 24);
        block.respawnEnabled = true;
        Sprite[] sprites = TestStage.Sprites(4);
        // A copy of the sprite array is given to the block, so the comparison below checks the
        // contents of the sprites, not that the same array came back.
        block.debrisSprites = (Sprite[])sprites.Clone();
        BoxCollider2D collider = block.gameObject.AddComponent<BoxCollider2D>();
        PlantBlock cutBlock = TestStage.Place<PlantBlock>(400, 30);
        cutBlock.hbWeakpoint = TestStage.Box(24, 24);
        BoxCollider2D cutCollider = cutBlock.gameObject.AddComponent<BoxCollider2D>();
        LineCutter cutter = TestStage.Place<LineCutter>(400, -60);
        cutter.angle = 90;
        cutter.targetAngle = new float[] { 90, 90 };
        cutter.timeBeforeAngleChange = 1000;
        cutter.duration = 60;
        cutter.detectionRange = new Vector2(100, 100);
        cutter.hbBlock = new FPHitBox { left = -16, right = 16, bottom = -16, top = 16 };
        cutter.faceSprite = TestStage.Prefab<FPChildSprite>("CutterFace");
        cutter.tailSprites = new FPChildSprite[0];
        cutter.bladeSprites = TestStage.Sprites(2);

        TestStage.Run(3);
        var glass = TestStage.InPlay<Glass>(Glass.classID);
        // Breaking the block spawns four Glass pieces using the debris sprites in any order, each
        // with gravity -0.7. It also spawns 16 leaves and one SmokeBlast at the block, and turns
        // the collider off.
        Assert.Equal(4, glass.Count);
        Assert.Equal(sprites.OrderBy(s => s.name), glass.Select(g => g.debrisSprite).OrderBy(s => s.name));
        Assert.All(glass, g => Assert.Equal(-0.7f, g.gravityStrength));
        Assert.Equal(16, TestStage.InPlay<FallingLeaf>(FallingLeaf.classID).Count);
        Assert.Equal(new Vector2(0, 0), TestStage.InPlay<SmokeBlast>(SmokeBlast.classID).Single().position);
        Assert.False(collider.enabled);

        // Switching off the attack box alone doesn't bring the block back. The player must leave
        // for a frame before it respawns with health 1 and a full green colour.
        attacker.hbAttack.enabled = false;
        TestStage.Run(5);
        Assert.False(collider.enabled);
        attacker.position = new Vector2(1000, 0);
        TestStage.Run(1);
        attacker.position = new Vector2(0, 0);
        TestStage.Run(1);
        Assert.True(collider.enabled);
        Assert.Equal(1, block.health);
        Assert.Equal(1, block.GetComponent<SpriteRenderer>().color.g);

        // Moving the digger within the cutter's 100 by 100 detection range starts a spin. The
        // cutter's attack box then breaks the second block within 40 frames.
        digger.position = new Vector2(400, -100);
        TestStage.RunUntil(() => !cutCollider.enabled, 40);
        Assert.True(cutter.hbAttack.enabled);
        Assert.Single(TestStage.InPlay<SmokeBlast>(SmokeBlast.classID), s => s.position == cutBlock.position);
    }

    [Fact]
    public void PlantBlockFallTrigger_DropsItsBlockOntoThePlayerBelow()
    {
        TestStage.New();
        FPPlayer player = TestStage.Player(300, 0);
        PlantBlockFallTrigger trigger = TestStage.Place<PlantBlockFallTrigger>(0, 0);
        trigger.range = new Vector2(48, 48);
        PlantBlockFallTrigger other = TestStage.Place<PlantBlockFallTrigger>(300, 0);
        other.range = new Vector2(48, 48);
        PlantBlock block = TestStage.Place<PlantBlock>(0, 100);
        block.hbWeakpoint = TestStage.Box(16, 16);
        block.fallTrigger = trigger;
        block.fallDistance = -64;
        BoxCollider2D collider = block.gameObject.AddComponent<BoxCollider2D>();

        TestStage.Run(10);
        // Only the trigger with the player in its 48 by 48 range is active, so the block tied to
        // the other trigger stays put with its collider on.
        Assert.True(other.active);
        Assert.False(trigger.active);
        Assert.Equal(100, block.position.y);
        Assert.True(collider.enabled);

        player.position = new Vector2(0, 0);
        TestStage.Run(2);
        Assert.True(trigger.active);
        // When the player walks under, the trigger activates and the block turns its collider off
        // and falls by fallDistance 64, from 100 to 36.
        Assert.False(collider.enabled);
        TestStage.RunUntil(() => block.position.y == 36, 30);
        // One leaf falls during the drop. Landing adds 16 more, a SmokeBlast and four Glass, and
        // the block stays at 36 with its collider off.
        Assert.Single(TestStage.InPlay<FallingLeaf>(FallingLeaf.classID));
        TestStage.Run(1);
        Assert.Equal(17, TestStage.InPlay<FallingLeaf>(FallingLeaf.classID).Count);
        Assert.Single(TestStage.InPlay<SmokeBlast>(SmokeBlast.classID));
        Assert.Equal(4, TestStage.InPlay<Glass>(Glass.classID).Count);
        TestStage.Run(10);
        Assert.Equal(36, block.position.y);
        Assert.False(collider.enabled);

        // A block broken while it falls lands still always active, so it keeps running to respawn.
        PlantBlock broken = TestStage.Place<PlantBlock>(300, 300);
        broken.hbWeakpoint = TestStage.Box(16, 16);
        broken.fallTrigger = other;
        broken.fallDistance = -64;
        broken.gameObject.AddComponent<BoxCollider2D>();
        TestStage.Run(3);
        // The attack is placed at the block's height after three frames of falling, so it hits the
        // block in mid-fall.
        FPPlayer attacker = TestStage.Attacker(300, broken.position.y);
        TestStage.Run(1);
        FPStage.DestroyStageObject(attacker);
        TestStage.RunUntil(() => broken.position.y == 236, 30);
        Assert.Equal("State_Inactive", broken.state.Method.Name);
        Assert.Equal(FPActivationMode.ALWAYS_ACTIVE, broken.activationMode);
    }

    [Fact]
    public void LargeBell_RingsOnAnyAttackReleasesItemsOnceAndExplosionSwingsIt()
    {
        TestStage.New();
        // This attacker starts on the crystal bell, so the first frame rings it.
        FPPlayer attacker = TestStage.Attacker(0, 200, 0.5f);
        FPPlayer other = TestStage.Player(-500, 0);
        LargeBell bell = TestStage.Place<LargeBell>(0, 200);
        bell.hbWeakpoint = TestStage.Box(32, 48);
        bell.containsCrystals = true;
        bell.sfxHit = Resources.Load<AudioClip>("BellHit");
        LargeBell petalBell = TestStage.Place<LargeBell>(300, 200);
        petalBell.hbWeakpoint = TestStage.Box(32, 48);
        petalBell.containsPetals = true;

        TestStage.Run(1);
        var crystals = TestStage.InPlay<ItemCrystal>(ItemCrystal.classID);
        Assert.Equal(3, crystals.Count);
        Assert.True(bell.audioChannel.isPlaying);
        // Three crystals appear at (0, 80), 120 below the bell, and are fanned downward at speed
        // 5. The first leaves at 235 degrees and the second straight down at -5.
        Assert.All(crystals, c => Assert.Equal(new Vector2(0, 80), c.position));
        Assert.Equal(5 * Mathf.Cos(235 * Mathf.Deg2Rad), crystals[0].velocity.x, 3);
        Assert.Equal(-5, crystals[1].velocity.y, 3);
        Assert.Equal(crystals[0].State_Released, crystals[0].state);
        TestStage.Run(2);
        Assert.Equal(3, TestStage.InPlay<ItemCrystal>(ItemCrystal.classID).Count);
        // Two more frames add no crystals and leave the bell unswung: an attack rings it without
        // swinging it.
        Assert.Equal(0, bell.angle);

        attacker.hbAttack.enabled = false;
        other.hbAttack = TestStage.Box(16, 16);
        // The petal bell gives three petals, and the crystal count stays at three, so the first
        // bell does not release again.
        other.position = new Vector2(300, 200);
        TestStage.Run(1);
        Assert.Equal(3, TestStage.InPlay<ItemPetal>(ItemPetal.classID).Count);
        Assert.Equal(3, TestStage.InPlay<ItemCrystal>(ItemCrystal.classID).Count);

        // An Explosion 20 below the bell kicks it with 6 sideways and 4.5 up.
        FPStage.CreateStageObject(Explosion.classID, 0, 180);
        TestStage.Run(1);
        Assert.Equal(6, Mathf.Abs(bell.velocity.x));
        Assert.Equal(4.5f, bell.velocity.y);
        bell.velocity.y = 0;                                // only a kick sets it
        TestStage.Run(5);
        Assert.True(Mathf.Abs(bell.angle) > 5);
        Assert.Equal(3, TestStage.InPlay<ItemCrystal>(ItemCrystal.classID).Count);
        TestStage.Run(30);
        // Resetting the upward speed to 0 and finding it still 0 after 30 frames shows a single
        // blast kicks only once. The swing exceeds 5 degrees and then dies back to 0 within 600
        // frames.
        Assert.Equal(0, bell.velocity.y);                   // one blast, one kick
        TestStage.RunUntil(() => bell.angle == 0 && bell.velocity.x == 0, 600);
        TestStage.Run(10);
        Assert.Equal(0, bell.angle);
    }

    [Fact]
    public void FPBossAlertZone_WarnsOnceAndFadesMusicWhereSet()
    {
        TestStage.New();
        FPPlayer player = TestStage.Player(-500, 0);
        FPBossAlertZone warning = TestStage.Place<FPBossAlertZone>(0, 0);
        warning.range = new Vector2(100, 100);
        warning.displayWarning = true;
        FPBossAlertZone fade = TestStage.Place<FPBossAlertZone>(1000, 0);
        fade.range = new Vector2(100, 100);
        fade.fadeMusic = true;

        TestStage.Run(3);
        // Before the player enters, neither zone has made an alert bar or an FPAudio.
        Assert.Empty(TestStage.InPlay<BossAlertBar>(BossAlertBar.classID));
        Assert.Empty(Object.FindObjectsOfType<FPAudio>());

        player.position = new Vector2(0, 0);
        TestStage.Run(1);
        // Entry puts the alert bar 64 below the zone's centre and the text 320 to its right.
        Assert.Equal(new Vector2(0, -64), TestStage.InPlay<BossAlertBar>(BossAlertBar.classID).Single().position);
        Assert.Equal(new Vector2(320, -64), TestStage.InPlay<BossAlertText>(BossAlertText.classID).Single().position);
        TestStage.Run(40);
        AudioSource music = Object.FindObjectsOfType<FPAudio>().Single().music;
        // After 40 frames the bar is gone and the music volume is 1.
        Assert.Equal(1, music.volume);
        Assert.Empty(TestStage.InPlay<BossAlertBar>(BossAlertBar.classID));

        // Leaving and re-entering shows no second alert, so the warning is given once.
        player.position = new Vector2(-500, 0);
        TestStage.Run(1);
        player.position = new Vector2(0, 0);
        TestStage.Run(2);
        Assert.Empty(TestStage.InPlay<BossAlertBar>(BossAlertBar.classID));
        Assert.Empty(TestStage.InPlay<BossAlertText>(BossAlertText.classID));

        player.position = new Vector2(1000, 0);
        TestStage.Run(11);
        Assert.Empty(TestStage.InPlay<BossAlertBar>(BossAlertBar.classID));
        // In the zone with fadeMusic set, 11 frames inside bring the volume down to 0.9 without
        // any alert bar.
        Assert.Equal(0.9f, music.volume, 3);
    }
}
