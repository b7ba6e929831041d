// Stand-in for the game engine's animation (not available here). No drawing: states keep time,
// and a clip's curves set public fields of the scripts on the animator's GameObject, as engine
// clips do.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Each key holds its value until the next key, as engine curves of bool fields do.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            float value = keys.Length > 0 ? keys[0].value : 0;
            foreach (Keyframe k in keys)
                if (k.time <= time) value = k.value;
            return value;
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public bool looping;
        internal readonly List<(Type type, string field, AnimationCurve curve)> curves = new List<(Type, string, AnimationCurve)>();

        /// <summary>Binds a curve to a public field of a script on the animated GameObject (path "").</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.Add((type, propertyName, curve));
        }

        internal void Apply(GameObject target, float time)
        {
            foreach (var binding in curves)
            {
                foreach (Component c in target.components)
                {
                    if (!binding.type.IsInstanceOfType(c)) continue;
                    FieldInfo f = c.GetType().GetField(binding.field, BindingFlags.Instance | BindingFlags.Public);
                    if (f == null) continue;
                    float v = binding.curve.Evaluate(time);
                    if (f.FieldType == typeof(bool)) f.SetValue(c, v != 0);
                    else if (f.FieldType == typeof(int)) f.SetValue(c, (int)v);
                    else f.SetValue(c, v);
                }
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        public float normalizedTime { get; }

        internal AnimatorStateInfo(string stateName, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        public bool IsName(string name)
        {
            return stateName == name;
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        public RuntimeAnimatorController runtimeAnimatorController;
        string stateName;
        float normalizedTime;

        /// <summary>The state played last; before any, the controller's first clip.</summary>
        string State
        {
            get
            {
                if (stateName != null) return stateName;
                if (runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Length > 0)
                    return runtimeAnimatorController.animationClips[0].name;
                return "";
            }
        }

        /// <summary>Starts the state, or keeps its time when it is already playing.</summary>
        public void Play(string stateName)
        {
            if (State == stateName) return;
            Play(stateName, -1, 0);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo(State, normalizedTime);
        }

        AnimationClip Clip()
        {
            if (runtimeAnimatorController == null) return null;
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                if (clip.name == State) return clip;
            return null;
        }

        /// <summary>A state with no clip lasts one second.</summary>
        internal void Advance(float deltaTime)
        {
            AnimationClip clip = Clip();
            float length = clip != null ? clip.length : 1;
            normalizedTime += deltaTime * speed / length;
            if (clip == null) return;
            float time = clip.looping ? (normalizedTime % 1) * length : Math.Min(normalizedTime, 1) * length;
            clip.Apply(gameObject, time);
        }
    }
}
