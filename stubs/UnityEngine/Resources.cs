// Stand-in for the game engine's asset loading (not available here): each name gives a blank
// placeholder asset of the asked type, the same one for the same name. A GameObject from here is a
// prefab outside the scene; Instantiate puts copies of it in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> assets = new Dictionary<(Type, string), Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue((typeof(T), path), out Object found)) return (T)found;
            Object asset;
            if (typeof(T) == typeof(GameObject))
                asset = new GameObject(path, false);
            else if (typeof(Component).IsAssignableFrom(typeof(T)))
                asset = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(typeof(T)).Invoke(new GameObject(path, false), null) as Object;
            else
                asset = (Object)Activator.CreateInstance(typeof(T), true);
            asset.name = path;
            assets[(typeof(T), path)] = asset;
            return (T)asset;
        }
    }

    public static class Time
    {
        public const float deltaTime = 1f / 60f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
