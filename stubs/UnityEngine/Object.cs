// Stand-in for the game engine (not available here): the base of every engine object.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        public HideFlags hideFlags;
        internal bool destroyed;

        internal virtual bool IsAlive { get { return !destroyed; } }

        static bool IsNull(Object o)
        {
            return (object)o == null || !o.IsAlive;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// A component or GameObject is cloned with its whole GameObject; the clone joins the
        /// running scene. Other objects (materials, clips) are copied field by field.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only this GameObject's own components are cloned and the name is kept, whereas Unity
            // also clones the child objects under its transform and adds a (Clone) suffix to the
            // name.
            if (original is GameObject go)
                return (T)(Object)CloneGameObject(go)[go];
            if (original is Component c)
                return (T)CloneGameObject(c.gameObject)[c];
            return (T)((Object)original).MemberwiseClone();
        }

        static Dictionary<Object, Object> CloneGameObject(GameObject original)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = new GameObject(original.name, false);
            clone.tag = original.tag;
            clone.activeSelf = original.activeSelf;
            map[original] = clone;
            foreach (Component c in original.components)
            {
                var copy = (Component)c.MemberwiseClone();
                map[c] = copy;
                clone.components.Add(copy);
            }
            foreach (Component copy in clone.components)
                Remap(copy, map);
            clone.transform = (Transform)map[original.transform];
            EngineLoop.Add(clone);
            return map;
        }

        /// <summary>
        /// Points the copy's references to the original's own objects at their clones, and gives
        /// each array field a new array.
        /// </summary>
        static void Remap(Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    if (value is Array array)
                    {
                        var arrayCopy = (Array)array.Clone();
                        for (int i = 0; i < arrayCopy.Length; i++)
                            arrayCopy.SetValue(MapValue(arrayCopy.GetValue(i), map), i);
                        f.SetValue(copy, arrayCopy);
                    }
                    else if (value != null)
                    {
                        f.SetValue(copy, MapValue(value, map));
                    }
                }
            }
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
                return mapped;
            if (value is Delegate d && d.Target is Object target && map.TryGetValue(target, out Object newTarget))
                return Delegate.CreateDelegate(d.GetType(), newTarget, d.Method);
            return value;
        }

        /// <summary>Takes a GameObject (and its components) out of the scene for good, or removes one component.</summary>
        public static void Destroy(Object obj)
        {
            // The destroyed flag takes effect at once in this stub; Unity defers the actual
            // destruction until after the current Update loop.
            if ((object)obj == null) return;
            if (obj is GameObject go)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
                if (obj is Component c) c.gameObject.components.Remove(c);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            // Only components are collected, so asking for GameObject gives an empty array here,
            // unlike Unity, which returns the active GameObjects.
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeSelf) continue;
                foreach (Component c in go.components)
                    if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }
    }
}
