// Stand-in for the Unity engine: an Animator that plays the clips declared on it (name, length,
// loop, events) and calls an event's method on the object's behaviours when the clip passes it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        public float speed = 1;
        AnimationClip current;
        string state;
        float normalized;

        public RuntimeAnimatorController runtimeAnimatorController => new RuntimeAnimatorController { animationClips = clips.ToArray() };

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateName != state || !float.IsNegativeInfinity(normalizedTime))
                normalized = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
            state = stateName;
            current = clips.FirstOrDefault(c => c.name == stateName);
        }

        /// <summary>A state without a clip counts as played through.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = current == null ? 1 : normalized };

        public void SetFloat(string name, float value) { }

        /// <summary>As Unity's: turned off, the animator forgets its state.</summary>
        internal override void OnLive(bool on)
        {
            if (on) return;
            current = null;
            state = null;
            normalized = 0;
        }

        internal override void Tick(float deltaTime)
        {
            if (current == null || current.length <= 0) return;
            float before = normalized;
            normalized += Time.deltaTime * speed / current.length;
            foreach (var e in current.events.ToList())
            {
                float at = e.time / current.length;
                if (current.loop ? MathF.Floor(normalized - at) > MathF.Floor(before - at) : before < at && normalized >= at)
                    foreach (var mb in GetComponents<MonoBehaviour>()) Engine.Send(mb, e.functionName);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips;
    }

    public class AnimationClip : Object
    {
        public float length;
        public bool loop;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }
}
