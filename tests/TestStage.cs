using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine loop and the stage are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds a stage in code as a scene would: the stage, its camera, a floor, players and placed
/// objects with their prefab parts, and runs frames through the engine stand-in's loop.
/// </summary>
static class TestStage
{
    /// <summary>A new scene with an FPStage and an FPCamera; with a floor whose top is at floorTop.</summary>
    public static void New(float? floorTop = null)
    {
        EngineLoop.Reset();
        new GameObject("Stage").AddComponent<FPStage>();
        new GameObject("Camera").AddComponent<FPCamera>();
        if (floorTop.HasValue) Floor(0, floorTop.Value, 4000);
    }

    public static BoxCollider2D Floor(float x, float top, float width)
    {
        GameObject floor = new GameObject("Floor") { tag = "Terrain" };
        floor.transform.position = new Vector3(x, top - 16, 0);
        BoxCollider2D collider = floor.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, 32);
        return collider;
    }

    public static FPPlayer Player(float x, float y)
    {
        GameObject obj = new GameObject("Player");
        obj.AddComponent<Animator>();
        obj.AddComponent<AudioSource>();
        obj.transform.position = new Vector3(x, y, 0);
        return obj.AddComponent<FPPlayer>();
    }

    /// <summary>A placed object with a sprite renderer and an animator, as the scripts expect.</summary>
    public static T Place<T>(float x, float y) where T : Component
    {
        GameObject obj = new GameObject(typeof(T).Name);
        obj.AddComponent<SpriteRenderer>();
        obj.AddComponent<Animator>();
        obj.transform.position = new Vector3(x, y, 0);
        return obj.AddComponent<T>();
    }

    /// <summary>A prefab (outside the scene) holding a sprite renderer and the component.</summary>
    public static T Prefab<T>(string name) where T : Component
    {
        GameObject prefab = Resources.Load<GameObject>(name);
        T found = prefab.GetComponent<T>();
        if (found != null) return found;
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<Animator>();
        return prefab.AddComponent<T>();
    }

    public static FPChildSprite[] Parts(string name, int count)
    {
        FPChildSprite[] parts = new FPChildSprite[count];
        for (int i = 0; i < count; i++) parts[i] = Prefab<FPChildSprite>(name);
        return parts;
    }

    public static Sprite[] Sprites(int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++) sprites[i] = Resources.Load<Sprite>("Debris" + i);
        return sprites;
    }

    public static FPHitBox Box(float halfWidth, float halfHeight)
    {
        return new FPHitBox { left = -halfWidth, right = halfWidth, bottom = -halfHeight, top = halfHeight, enabled = true };
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) EngineLoop.RunFrame();
    }

    /// <summary>Runs frames until the condition holds; fails the test after maxFrames.</summary>
    public static void RunUntil(System.Func<bool> condition, int maxFrames = 600)
    {
        Assert.True(EngineLoop.RunUntil(condition, maxFrames), "condition not reached in " + maxFrames + " frames");
    }

    /// <summary>The objects of that type in play.</summary>
    public static List<T> InPlay<T>(int classID) where T : FPBaseObject
    {
        List<T> found = new List<T>();
        FPBaseObject obj = null;
        while (FPStage.ForEach(classID, ref obj)) found.Add((T)obj);
        return found;
    }

    /// <summary>A player's attack box over the point, for one hit.</summary>
    public static FPPlayer Attacker(float x, float y, float power = 1, bool freezes = false)
    {
        FPPlayer player = Player(x, y);
        player.hbAttack = Box(16, 16);
        player.attackPower = power;
        player.attackFreezes = freezes;
        return player;
    }
}
