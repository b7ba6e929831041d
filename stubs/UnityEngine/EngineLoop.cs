// Stand-in for the game engine's host loop (not engine API; the engine is not available here).
// RunFrame runs one frame as the engine does: Start on every active behaviour not yet started
// (also those created meanwhile), Update on the active and enabled ones, animators advance, then
// LateUpdate. The magic methods are found by name, public or private, the most derived wins.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Frames run since the last Reset.</summary>
        public static int frameCount { get; private set; }

        internal static void Add(GameObject go)
        {
            scene.Add(go);
        }

        internal static List<GameObject> SceneObjects()
        {
            scene.RemoveAll(go => go.destroyed);
            return new List<GameObject>(scene);
        }

        /// <summary>Destroys everything in the scene, for a new one.</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects()) Object.Destroy(go);
            scene.Clear();
            frameCount = 0;
        }

        public static void RunFrame()
        {
            bool startedAny = true;
            while (startedAny)
            {
                startedAny = false;
                foreach (MonoBehaviour b in Running<MonoBehaviour>())
                {
                    if (b.started || !Runs(b)) continue;
                    b.started = true;
                    Call(b, "Start");
                    startedAny = true;
                }
            }
            List<MonoBehaviour> behaviours = Running<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours)
                if (b.started && Runs(b)) Call(b, "Update");
            foreach (Animator a in Running<Animator>())
                if (Runs(a)) a.Advance(Time.deltaTime);
            foreach (MonoBehaviour b in behaviours)
                if (b.started && Runs(b)) Call(b, "LateUpdate");
            frameCount++;
        }

        /// <summary>Runs frames until the condition holds, at most maxFrames; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        static bool Runs(Behaviour b)
        {
            return b.enabled && b.IsAlive && b.gameObject.activeSelf;
        }

        static List<T> Running<T>() where T : Behaviour
        {
            var list = new List<T>();
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeSelf) continue;
                foreach (Component c in go.components)
                    if (c is T t) list.Add(t);
            }
            return list;
        }

        static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null) return;
            try
            {
                m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }
    }
}
