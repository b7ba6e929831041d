/*
 * Drives pooled effect objects one frame at a time through TestStage and checks their positions,
 * timers and the frame on which each one switches off. Each test starts with TestStage.New,
 * advances the loop with TestStage.Run, and creates objects by class ID with
 * FPStage.CreateStageObject. When an object has gone inactive, creating its class again hands back
 * that same object, which the tests check with Assert.Same. The expected numbers are worked out
 * from the parameters each test sets, such as offsets, velocities, tag counts and half-second
 * clips lasting 30 frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EffectTests
{
    [Fact]
    public void SpeedGateTagJob()
    {
        TestStage.New();
        FPPlayer player = TestStage.Player(100, 50);
        TestStage.Run(2);
        SpeedGateTag orphan = (SpeedGateTag)FPStage.CreateStageObject(SpeedGateTag.classID, 0, 0);
        TestStage.Run(1);
        Assert.False(orphan.gameObject.activeSelf);        // no parentObject: it removes itself
        player.bonusBarTimer = 5;
        player.bonusTags = 3;                               // waits 3 * 2 after the bar runs out
        // The tag spawns at the origin and is tied to the player only after creation, once
        // parentObject is set.
        SpeedGateTag tag = (SpeedGateTag)FPStage.CreateStageObject(SpeedGateTag.classID, 0, 0);
        tag.parentObject = player;
        TestStage.Run(11);                                  // 5 on the bar, then returnDelay 0..6
        // Still at the origin after the wait, because nothing moves it until returnDelay reaches
        // bonusTags * 2 = 6.
        Assert.Equal(new Vector2(0, 0), tag.position);
        Assert.Equal(6, tag.returnDelay);
        TestStage.Run(1);                                   // lerp 0.1 of the way to the player
        // A tenth of the way from (0, 0) to the player at (100, 50) gives (10, 5).
        Assert.Equal(10, tag.position.x, 3);
        Assert.Equal(5, tag.position.y, 3);
        // Eight more steps leave the glide unfinished, so no crystal yet; the tenth step completes
        // it.
        TestStage.Run(8);
        Assert.Equal(0, player.crystals);
        TestStage.Run(1);                                   // lerp done: collected
        Assert.Equal(1, player.crystals);
        Assert.Equal(2, player.bonusTags);
        Assert.Equal(95, player.energy);
        // Within 16 of the player's (100, 50) on each axis, so the tag ends up at the player when
        // collected.
        Assert.InRange(tag.position.x, 84, 116);
        Assert.InRange(tag.position.y, 34, 66);
        Vector2 at = tag.position;
        TestStage.Run(1);                                   // spins out at speed 8
        // The distance covered in one frame, sqrt(dx² + dy²), is the spin speed.
        Vector2 step = tag.position - at;
        Assert.Equal(8, System.Math.Sqrt(step.x * step.x + step.y * step.y), 3);
        // Together with the frame above, these are 14 spin frames: the tag is still active and no
        // Sparkle exists yet.
        TestStage.Run(13);
        Assert.True(tag.gameObject.activeSelf);
        Assert.Empty(TestStage.InPlay<Sparkle>(Sparkle.classID));
        TestStage.Run(1);                                   // spinTimer 15 runs out
        Assert.False(tag.gameObject.activeSelf);
        // The tag leaves exactly one Sparkle where it vanished, and no second crystal.
        Sparkle sparkle = Assert.Single(TestStage.InPlay<Sparkle>(Sparkle.classID));
        Assert.Equal(tag.position, sparkle.position);
        Assert.Equal(1, player.crystals);

        // The same pooled tag again: it waits 2 * 2, then glides from the start once more.
        Assert.Same(tag, FPStage.CreateStageObject(SpeedGateTag.classID, 0, 0));
        tag.parentObject = player;
        TestStage.Run(6);
        // x 10 is again the first tenth-step from x 0 toward x 100, so reuse put the tag back at
        // the origin.
        Assert.Equal(10, tag.position.x, 3);
        Assert.Equal(1, player.crystals);

        // Over the per-player limit only the excess converts at once: 3 tags, limit 1, 2 crystals.
        player.bonusBarTimer = 50;
        player.bonusTags = 3;
        for (int i = 0; i < 3; i++)
        {
            SpeedGateTag waiting = (SpeedGateTag)FPStage.CreateStageObject(SpeedGateTag.classID, 0, 0);
            waiting.parentObject = player;
            // The limit is set on each tag after it is created; even with the bar still running
            // (timer 50), two tags convert within one frame.
            waiting.tagLimitPerPlayer = 1;
        }
        TestStage.Run(1);
        Assert.Equal(1, player.bonusTags);
        // The one crystal from before plus the two converted ones gives 3.
        Assert.Equal(3, player.crystals);
    }

    [Fact]
    public void FireflyJob()
    {
        TestStage.New();
        Firefly a = TestStage.Place<Firefly>(100, 200);
        Firefly b = TestStage.Place<Firefly>(-37, 55);
        TestStage.Run(1);
        // These first-frame positions serve as the reference for the full-cycle check at the end.
        AssertAt(a, 217.405f, 215.064f);
        AssertAt(b, -17.374f, 82.712f);
        // The two clip times differ after the same single frame, so the fireflies' animations are
        // not in step.
        Assert.Equal(1.016423f, a.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 4);
        Assert.Equal(0.767654f, b.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 4);
        TestStage.Run(1);                                   // x 1 degree on, y 0.5 degree on
        AssertAt(a, 219.792f, 213.434f);
        AssertAt(b, -13.851f, 84.440f);
        TestStage.Run(359);                                 // x has come round, y is half way
        // The y values mirror the first frame about each placed y: 200 + 15.064 becomes 200 -
        // 15.064 = 184.936, and 55 + 27.712 becomes 55 - 27.712 = 27.288.
        AssertAt(a, 217.405f, 184.936f);
        AssertAt(b, -17.374f, 27.288f);
        TestStage.Run(360);                                 // the path closes after 720
        // 1 + 1 + 359 + 360 = 721 frames is one full 720-frame cycle after the first frame, so
        // both fireflies are back at their first-frame positions.
        AssertAt(a, 217.405f, 215.064f);
        AssertAt(b, -17.374f, 82.712f);
    }

    static void AssertAt(FPBaseObject obj, float x, float y)
    {
        // Each axis is allowed 0.01 either way.
        Assert.Equal(x, obj.position.x, 0.01f);
        Assert.Equal(y, obj.position.y, 0.01f);
    }

    [Fact]
    public void SplashSparkleSmokeBlastJob()
    {
        TestStage.New();
        TestStage.Run(2);
        foreach (int id in new[] { Splash.classID, Sparkle.classID, SmokeBlast.classID })
        {
            // Each of the three effect classes is created at (8, 8), run to its end, then created
            // once more.
            FPBaseObject first = FPStage.CreateStageObject(id, 8, 8);
            PlaysOnceThenLeaves(first);
            FPBaseObject again = FPStage.CreateStageObject(id, 8, 8);
            // The second creation returns the same object, taken back once it went inactive, and
            // its animation time starts again from 0.
            Assert.Same(first, again);
            Assert.Equal(0, again.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime);
            PlaysOnceThenLeaves(again);
        }
        HashSet<float> angles = new HashSet<float>();
        // Forty SmokeBlasts are created with no frame run in between; every angle must be 0, 90 or
        // 180, and at least two different values must appear.
        for (int i = 0; i < 40; i++)
        {
            angles.Add(FPStage.CreateStageObject(SmokeBlast.classID, 0, 0).angle);
        }
        Assert.Subset(new HashSet<float> { 0, 90, 180 }, angles);
        Assert.True(angles.Count > 1);
    }

    static void PlaysOnceThenLeaves(FPBaseObject obj)
    {
        // At 60 frames a second, 30 frames play the half-second clip, and the object is gone on
        // the 31st.
        TestStage.Run(30);                                  // the 0.5 s clip
        Assert.True(obj.gameObject.activeSelf);
        TestStage.Run(1);
        Assert.False(obj.gameObject.activeSelf);
    }

    [Fact]
    public void TinySplashWhiteBurstSparkJob()
    {
        TestStage.New();
        FPPlayer player = TestStage.Player(100.5f, 50.25f);
        TestStage.Run(2);
        TinySplash splash = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, 0, 0);
        splash.parentObject = player;
        splash.xOffset = 10;
        splash.yOffset = -4;
        splash.velocity = new Vector2(1, 0);                // moves the offset, not the splash
        WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, 100.5f, 50.25f);
        burst.parentObject = player;
        burst.xOffset = -8;
        burst.yOffset = 12;
        Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, 0, 0);
        spark.velocity = new Vector2(3, 4);
        TestStage.Run(1);
        // After one frame xOffset has grown to 11, so 100.5 + 11 = 111.5 and 50.25 - 4 = 46.25 are
        // expected as (111, 46): attached positions are rounded down to whole units.
        Assert.Equal(new Vector2(111, 46), splash.position);
        // In the same way, 100.5 - 8 = 92.5 and 50.25 + 12 = 62.25 give (92, 62).
        Assert.Equal(new Vector2(92, 62), burst.position);
        Assert.Equal(98.130f, spark.angle, 0.01f);          // atan2(4, 3) + 45
        player.position = new Vector2(200.9f, 80);
        TestStage.Run(1);
        // Both effects follow the moved player within the same frame: 200.9 + 12 = 212.9 gives
        // 212, and 200.9 - 8 = 192.9 gives 192.
        Assert.Equal(new Vector2(212, 76), splash.position);
        Assert.Equal(new Vector2(192, 92), burst.position);
        TestStage.Run(7);
        // The spark has no parent and moves by its own velocity each frame: 9 frames of (3, 4)
        // give (27, 36).
        Assert.Equal(new Vector2(27, 36), spark.position);
        Assert.True(spark.gameObject.activeSelf);
        TestStage.Run(1);                                   // duration 10
        Assert.False(spark.gameObject.activeSelf);
        TestStage.Run(20);
        Assert.True(splash.gameObject.activeSelf && burst.gameObject.activeSelf);
        Assert.Equal(new Vector2(240, 76), splash.position);    // xOffset 10 + 30 frames of 1
        TestStage.Run(1);                                   // the 0.5 s clips end
        Assert.False(splash.gameObject.activeSelf || burst.gameObject.activeSelf);
    }
}
