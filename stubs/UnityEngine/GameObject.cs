// Stand-in for the game engine (not available here): a scene object holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;

        /// <summary>A new GameObject is in the running scene.</summary>
        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (inScene) EngineLoop.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && c.IsAlive) return t;
            return default(T);
        }

        public void SetActive(bool value)
        {
            // Only the flag is set here; Unity also calls OnEnable or OnDisable and changes its
            // children's activeInHierarchy.
            activeSelf = value;
        }
    }
}
