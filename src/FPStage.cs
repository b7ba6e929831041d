using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage: it registers object types, hands out and takes back stage objects, and keeps the
/// stage clock. Every stage brings one object of each type that scripts spawn by classID, so that
/// CreateStageObject always has one to hand out.
/// </summary>
public class FPStage : MonoBehaviour
{
    /// <summary>Frame units: 1 per 1/60 of a second.</summary>
    public static float deltaTime = 1f;
    public static bool objectsRegistered;
    public static float platformTimer;

    // Type ids are kept by name for the whole run, so a class's static classID always names the same
    // type; index 0 matches nothing.
    static readonly Dictionary<string, int> typeIDs = new Dictionary<string, int>();
    static readonly List<List<FPBaseObject>> objects = new List<List<FPBaseObject>> { new List<FPBaseObject>() };
    static readonly Dictionary<int, int> poolSizes = new Dictionary<int, int>();
    static FPStage currentStage;

    readonly List<GameObject> ownObjects = new List<GameObject>();

    void Start()
    {
        currentStage = this;
        objectsRegistered = false;
        platformTimer = 0;
        foreach (List<FPBaseObject> list in objects)
            list.RemoveAll(o => o == null);

        Own<Explosion>();
        Own<Debris>();
        Own<Glass>();
        Own<Dust>();
        Own<HitSpark>();
        Own<Shade>();
        Own<ItemCrystal>();
        Own<ItemPetal>();
        Own<ProjectileBasic>();
        Own<MacerBall>();
        Own<StingerBomb>();
        Own<DelaySpark>();
        Own<ChargeBeam>();
        Own<Warning>();
        Own<FallingLeaf>();
        Own<BossAlertBar>();
        Own<BossAlertText>();
        Own<WhiteBurst>("animationFinished");
        Own<SmokeBlast>("animationFinished");
        Own<Sparkle>("sparkleFinished");
        Own<Splash>("animationFinished");
        Own<TinySplash>("animationFinished");
        Own<Spark>();
        Own<SpeedGateTag>();
    }

    /// <summary>
    /// Makes the stage's own object of a type, with the parts its script looks up. Where the script
    /// waits for a flag, a placeholder clip named after the type sets that flag at its end.
    /// </summary>
    void Own<T>(string finishedFlag = null) where T : FPBaseObject
    {
        GameObject obj = new GameObject(typeof(T).Name);
        obj.AddComponent<SpriteRenderer>();
        Animator animator = obj.AddComponent<Animator>();
        if (finishedFlag != null)
        {
            AnimationClip clip = new AnimationClip { name = typeof(T).Name, length = 0.5f };
            clip.SetCurve("", typeof(T), finishedFlag, new AnimationCurve(new Keyframe(0, 0), new Keyframe(clip.length, 1)));
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } };
        }
        obj.AddComponent<T>();
        ownObjects.Add(obj);
    }

    void Update()
    {
        deltaTime = Time.deltaTime * 60f;
        platformTimer += deltaTime;
    }

    /// <summary>
    /// At the end of the first frame every object present at the start has registered; the
    /// stage's own types then get the pool size they registered with.
    /// </summary>
    void LateUpdate()
    {
        if (objectsRegistered) return;
        objectsRegistered = true;
        foreach (GameObject obj in ownObjects)
        {
            FPBaseObject own = obj.GetComponent<FPBaseObject>();
            int size;
            poolSizes.TryGetValue(own.objectID, out size);
            for (int i = objects[own.objectID].FindAll(o => o != null).Count; i < size; i++)
                objects[own.objectID].Add(Instantiate(own));
        }
    }

    /// <summary>
    /// Gives the type of that name its id (ids from 1) and adds the object to the stage's objects.
    /// count is the pool size the stage keeps for its own objects of the type.
    /// </summary>
    public static int RegisterObjectType(GameObject obj, string name, int count = 0)
    {
        int id;
        if (!typeIDs.TryGetValue(name, out id))
        {
            id = objects.Count;
            typeIDs[name] = id;
            objects.Add(new List<FPBaseObject>());
        }
        FPBaseObject stageObject = obj.GetComponent<FPBaseObject>();
        if (stageObject != null && !objects[id].Contains(stageObject))
            objects[id].Add(stageObject);
        if (count > 0)
            poolSizes[id] = count;
        // The stage's own objects wait out of play until CreateStageObject hands them out.
        if (currentStage != null && currentStage.ownObjects.Contains(obj))
            obj.SetActive(false);
        return id;
    }

    public static int RegisterObjectType(GameObject obj, string name, FPCollider.COL_TYPE colliderType)
    {
        return RegisterObjectType(obj, name);
    }

    /// <summary>The id of the type of that name, or -1.</summary>
    public static int FindObjectType(string name)
    {
        int id;
        return typeIDs.TryGetValue(name, out id) ? id : -1;
    }

    /// <summary>
    /// Puts an object of that type into play at x, y, reusing one that is out of play or else
    /// copying one, and calls its ObjectCreated. Null where no object of the type exists.
    /// </summary>
    public static FPBaseObject CreateStageObject(int classID, float x, float y)
    {
        if (classID <= 0 || classID >= objects.Count) return null;
        List<FPBaseObject> list = objects[classID];
        FPBaseObject obj = list.Find(o => o != null && !o.gameObject.activeSelf);
        if (obj == null)
        {
            FPBaseObject original = list.Find(o => o != null);
            if (original == null) return null;
            obj = Instantiate(original);
            list.Add(obj);
        }
        obj.gameObject.SetActive(true);
        obj.position = new Vector2(x, y);
        obj.velocity = new Vector2(0, 0);
        obj.transform.position = new Vector3(x, y, obj.transform.position.z);
        obj.ObjectCreated();
        return obj;
    }

    /// <summary>Takes the object out of play; its type's next CreateStageObject may bring it back.</summary>
    public static void DestroyStageObject(FPBaseObject obj)
    {
        obj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Steps obj through the objects of that type in play, starting from null; false after the
    /// last. Objects destroyed or created inside the loop do not upset it.
    /// </summary>
    public static bool ForEach(int classID, ref FPBaseObject obj)
    {
        if (classID > 0 && classID < objects.Count)
        {
            List<FPBaseObject> list = objects[classID];
            FPBaseObject previous = obj;
            int start = (object)previous == null ? 0 : list.FindIndex(o => ReferenceEquals(o, previous)) + 1;
            for (int i = start; i < list.Count; i++)
            {
                if (list[i] != null && list[i].gameObject.activeSelf)
                {
                    obj = list[i];
                    return true;
                }
            }
        }
        obj = null;
        return false;
    }
}
