/*
 * Runs Saga and SpyTurretus through whole behaviour cycles frame by frame with TestStage.Run. For
 * Saga it checks hiding and showing by phase, flashing, freezing and thawing, knockout, and the
 * drops the knockout spawns. For SpyTurretus it checks patrol, facing, opening, the two shots and
 * closing. The frame counts in the trailing comments add up from the start, so adding or removing
 * a Run shifts every later check.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SagaSpyTests
{
    [Fact]
    public void SagaJob()
    {
        TestStage.New(0);
        Saga saga = TestStage.Place<Saga>(0, 100);
        BoxCollider2D box = saga.gameObject.AddComponent<BoxCollider2D>();
        SpriteRenderer sprite = saga.GetComponent<SpriteRenderer>();
        Animator animator = saga.GetComponent<Animator>();
        // Only a Hide clip is given; its length, 0.25, is what the test counts further on as a
        // 15-frame clip.
        animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Hide", length = 0.25f } } };
        saga.displayOffset = 60;                            // phase = platformTimer + 60
        saga.health = 3;
        saga.hbWeakpoint = TestStage.Box(16, 16);
        TestStage.Run(15);                                  // phase 75: hidden
        Assert.False(sprite.enabled || box.enabled);
        TestStage.Run(1);                                   // phase 76: shown
        Assert.True(sprite.enabled && box.enabled && animator.GetCurrentAnimatorStateInfo(0).IsName("Move"));
        // Hide starts at phase 151, so at phase 165 it has played 14 frames and the sprite still
        // shows; the next frame completes the 15-frame clip.
        TestStage.Run(89);                                  // phase 151 on: Hide plays
        Assert.True(sprite.enabled && box.enabled && animator.GetCurrentAnimatorStateInfo(0).IsName("Hide"));
        TestStage.Run(1);                                   // the 15-frame Hide clip has played
        Assert.False(sprite.enabled || box.enabled);
        FPPlayer hit = TestStage.Attacker(0, 100);
        TestStage.Run(1);
        // The hit takes health from 3 to 2 and swaps in the flash material, which stays for the
        // next frame and is gone the one after.
        Assert.Equal(2, saga.health);
        Assert.Same(FPResources.material[1], sprite.material);
        hit.hbAttack.enabled = false;
        TestStage.Run(1);
        Assert.Same(FPResources.material[1], sprite.material);
        TestStage.Run(1);                                   // flashTime 2 has run out
        Assert.Same(FPResources.material[0], sprite.material);
        FPPlayer freezer = TestStage.Attacker(0, 100, 1, true);
        // The frame in which Saga freezes counts as the first of freezeTimer's 120. After the 118
        // frames below it has spent 119 and is still frozen, and the next frame thaws it. This
        // freezing hit also takes health from 2 to 1.
        TestStage.RunUntil(() => saga.frozen);
        freezer.hbAttack.enabled = false;
        Assert.Equal(1, saga.health);
        Assert.Equal(0, animator.speed);
        Assert.Equal(0.8f, saga.iceBlock.transform.localScale.x);
        TestStage.Run(118);
        Assert.True(saga.frozen);
        TestStage.Run(1);                                   // freezeTimer 120 has run out
        Assert.False(saga.frozen);
        Assert.Equal(1, animator.speed);
        TestStage.Attacker(0, 100, 5);
        TestStage.Run(23);                                  // knocked out, then falls 22 frames to y 24.1
        Assert.Equal(24.1f, saga.position.y, 0.01f);
        TestStage.Run(1);
        Assert.False(saga.gameObject.activeSelf);
        // The knockout leaves four Debris, one Explosion and three ItemCrystals. The crystals'
        // horizontal speeds, rounded to three places, are symmetric about zero.
        Assert.Equal(4, TestStage.InPlay<Debris>(Debris.classID).Count);
        Assert.Single(TestStage.InPlay<Explosion>(Explosion.classID));
        float[] vx = TestStage.InPlay<ItemCrystal>(ItemCrystal.classID).Select(c => c.velocity.x).OrderBy(x => x).ToArray();
        Assert.Equal(new[] { -2.868f, 0f, 2.868f }, vx.Select(x => (float)System.Math.Round(x, 3)).ToArray());
    }

    [Fact]
    public void SpyTurretusJob()
    {
        TestStage.New();
        FPPlayer player = TestStage.Player(-200, 79);       // 21 below: not level
        SpyTurretus spy = TestStage.Place<SpyTurretus>(0, 100);
        spy.patrolWidth = 40;
        spy.patrolSpeedX = 2;
        TestStage.Run(2);
        // After two frames, x is 40·sin 2° and y bobs 8·sin 4° about 100, so the vertical term
        // turns at twice the horizontal angle. With the player to the left, the spy faces left and
        // scale.x is -1.
        Assert.Equal(40 * Mathf.Sin(2 * Mathf.Deg2Rad), spy.position.x, 0.001f);
        Assert.Equal(100 + 8 * Mathf.Sin(4 * Mathf.Deg2Rad), spy.position.y, 0.001f);
        Assert.Equal(-1, spy.scale.x);
        TestStage.Run(30);                                  // shootTimer 30 spent, still no target
        Assert.False(spy.animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        player.position = new Vector2(200, 81);              // 19 below: level
        TestStage.Run(2);                                   // target taken, then it opens
        Assert.True(spy.animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Assert.Equal(1, spy.scale.x);
        TestStage.Run(22);
        Assert.Empty(TestStage.InPlay<ProjectileBasic>(ProjectileBasic.classID));
        TestStage.Run(1);                                   // past 22.5: shot from 28 in front
        ProjectileBasic first = Assert.Single(TestStage.InPlay<ProjectileBasic>(ProjectileBasic.classID));
        WhiteBurst burst = Assert.Single(TestStage.InPlay<WhiteBurst>(WhiteBurst.classID));
        // Offsets are measured from the spy's current, still-patrolling position. The first
        // projectile sits 60 ahead while its half-scale burst sits at 28, and both shots fly at
        // (7, 6).
        Assert.Equal(spy.position.x + 60, first.position.x, 0.001f);
        Assert.Equal(spy.position.x + 28, burst.position.x, 0.001f);
        Assert.Equal(0.5f, burst.scale.x);
        Assert.Equal(new Vector2(7, 6), first.velocity);
        Assert.Equal(FPExplodeType.WHITEBURST, first.explodeType);
        TestStage.Run(18);                                  // past 40: shot from 16 behind
        ProjectileBasic second = TestStage.InPlay<ProjectileBasic>(ProjectileBasic.classID).Single(p => p != first);
        // The second shot starts 16 ahead, with its burst 16 behind.
        Assert.Equal(spy.position.x + 16, second.position.x, 0.001f);
        Assert.Contains(TestStage.InPlay<WhiteBurst>(WhiteBurst.classID), w => System.Math.Abs(w.position.x - (spy.position.x - 16)) < 0.001f);
        Assert.Equal(new Vector2(7, 6), second.velocity);
        TestStage.Run(20);
        Assert.False(spy.animator.GetCurrentAnimatorStateInfo(0).IsName("Close"));
        TestStage.Run(1);                                   // past 120: closes, no third shot
        Assert.True(spy.animator.GetCurrentAnimatorStateInfo(0).IsName("Close"));
        Assert.Equal(2, TestStage.InPlay<ProjectileBasic>(ProjectileBasic.classID).Count);
    }
}
