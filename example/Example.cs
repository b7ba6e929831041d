using System;
using UnityEngine;

/// <summary>
/// The start: does the engine's part and no more. It builds one stage in code as a scene would (the
/// stage, its camera, a player, a terrain floor, a BarLift gimmick and a BlastCone enemy with their
/// prefab parts), runs frames through the engine stand-in's loop and prints what happens. The player
/// is moved as the game's input and physics would move it: it drops onto the bar, rides it, lets
/// go and lands, then attacks the enemy.
/// </summary>
static class Example
{
    static void Main()
    {
        new GameObject("Stage").AddComponent<FPStage>();
        new GameObject("Camera").AddComponent<FPCamera>();

        GameObject floor = new GameObject("Floor") { tag = "Terrain" };
        floor.transform.position = new Vector3(0, -16, 0);
        floor.AddComponent<BoxCollider2D>().size = new Vector2(4000, 32);

        GameObject playerObject = new GameObject("Player");
        playerObject.AddComponent<Animator>();
        playerObject.AddComponent<AudioSource>();
        playerObject.transform.position = new Vector3(0, 200, 0);
        FPPlayer player = playerObject.AddComponent<FPPlayer>();
        player.velocity = new Vector2(0, -2);

        BarLift bar = Place<BarLift>("BarLift", 0, 150);
        bar.barDimensions = new FPHitBox { left = -40, right = 40, top = 8, bottom = -8, enabled = true };
        bar.endPoint = new Vector2(200, 0);
        bar.liftSpeed = 0.01f;
        bar.wheel = Place<FPChildSprite>("Wheel", 0, 150);

        BlastCone cone = Place<BlastCone>("BlastCone", 300, 100);
        cone.hbWeakpoint = new FPHitBox { left = -16, right = 16, top = 16, bottom = -16, enabled = true };
        cone.health = 2;
        cone.jetpackSprite = Prefab("JetpackSprite");
        cone.turretSprite = Prefab("TurretSprite");
        cone.debrisSprites = new Sprite[] { Resources.Load<Sprite>("ConeDebris0"), Resources.Load<Sprite>("ConeDebris1"), Resources.Load<Sprite>("ConeDebris2"), Resources.Load<Sprite>("ConeDebris3") };

        for (int frame = 0; frame <= 420; frame++)
        {
            if (frame == 75)
            {
                Console.WriteLine("-- the player lets go of the bar");
                player.state = null;
            }
            if (frame == 240 || frame == 260)
            {
                Console.WriteLine("-- the player attacks the BlastCone");
                player.position = cone.position;
                player.invincibilityTime = 100;
                player.hbAttack = new FPHitBox { left = -24, right = 24, top = 24, bottom = -24, enabled = true };
            }
            else
            {
                player.hbAttack.enabled = false;
            }
            if (player.state == null)
                Fall(player);
            EngineLoop.RunFrame();
            if (frame % 30 == 0 || frame == 241 || frame == 261)
                Report(frame, player, bar, cone);
        }
    }

    /// <summary>A free player falls under gravity until it stands on the floor.</summary>
    static void Fall(FPPlayer player)
    {
        player.position += player.velocity;
        player.velocity.y -= 0.2f;
        if (player.position.y <= 24)
        {
            player.position.y = 24;
            player.velocity = new Vector2(0, 0);
            player.onGround = true;
        }
    }

    static T Place<T>(string name, float x, float y) where T : Component
    {
        GameObject obj = new GameObject(name);
        obj.AddComponent<SpriteRenderer>();
        obj.AddComponent<Animator>();
        obj.transform.position = new Vector3(x, y, 0);
        return obj.AddComponent<T>();
    }

    static FPChildSprite Prefab(string name)
    {
        GameObject prefab = Resources.Load<GameObject>(name);
        prefab.AddComponent<SpriteRenderer>();
        return prefab.AddComponent<FPChildSprite>();
    }

    static void Report(int frame, FPPlayer player, BarLift bar, BlastCone cone)
    {
        Console.WriteLine("frame " + frame
            + ": player " + player.position + " " + Name(player.state) + " health " + player.health
            + " velocity " + player.velocity + " | bar " + bar.position
            + " | cone " + cone.position + " " + (cone.gameObject.activeSelf ? Name(cone.state) + " health " + cone.health : "burst")
            + " | in play: shots " + Count(ProjectileBasic.classID) + ", bursts " + Count(WhiteBurst.classID)
            + ", debris " + Count(Debris.classID) + ", crystals " + Count(ItemCrystal.classID) + ", explosions " + Count(Explosion.classID));
    }

    static string Name(FPObjectState state)
    {
        return state == null ? "free" : state.Method.Name;
    }

    static int Count(int classID)
    {
        int count = 0;
        FPBaseObject obj = null;
        while (FPStage.ForEach(classID, ref obj)) count++;
        return count;
    }
}
