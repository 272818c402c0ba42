// Stand-in for the Unity engine (UnityEngine): legacy Animation as plain state (no sampling, time does not run); see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationClip defaultClip;

        // A clip that was never added is created on demand, so a placeholder model has any named clip.
        public AnimationState this[string name]
        {
            get
            {
                name ??= "";
                if (!states.TryGetValue(name, out AnimationState s))
                    states[name] = s = new AnimationState(new AnimationClip { name = name }, name);
                return s;
            }
        }
        public AnimationClip clip
        {
            get { if (defaultClip == null) { defaultClip = this["default"].clip; } return defaultClip; }
            set { defaultClip = value; if (value != null) AddClip(value, value.name); }
        }
        public bool playAutomatically { get; set; } = true;

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null || newName == null) return;
            states[newName] = new AnimationState(clip, newName);
        }
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            StopLayer(s);
            if (!s.enabled) s.time = 0;
            s.enabled = true; s.weight = 1;
            // Always returns true, even for a name that was never added. Unity returns false when
            // there is no clip to play.
            return true;
        }
        public bool Play() => Play(clip.name);
        public void Stop(string name) { AnimationState s = this[name]; s.enabled = false; s.time = 0; }
        public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0; } }
        public bool IsPlaying(string name) => name != null && states.TryGetValue(name, out AnimationState s) && s.enabled;
        // No time runs here, so a queued clip simply plays.
        public AnimationState PlayQueued(string animation) { AnimationState s = this[animation]; s.enabled = true; s.weight = 1; return s; }
        /// <summary>
        /// fadeLength is ignored and the weight jumps to targetWeight at once. Unity fades the
        /// weight over that many seconds.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength) { AnimationState s = this[animation]; s.enabled = true; s.weight = targetWeight; }
        public void Blend(string animation) => Blend(animation, 1f, 0.3f);
        public void Rewind(string name) => this[name].time = 0;
        /// <summary>
        /// The fade is ignored, so other clips on the same layer stop at once. Unity fades them out
        /// over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation) => Play(animation);

        void StopLayer(AnimationState keep)
        {
            foreach (AnimationState s in states.Values)
                if (s != keep && s.layer == keep.layer) { s.enabled = false; s.time = 0; }
        }
    }

    public sealed class AnimationState
    {
        public AnimationState() : this(new AnimationClip(), "") { }
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; wrapMode = clip.wrapMode; }
        public AnimationClip clip { get; }
        public string name { get; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length => clip.length;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;      // placeholder clips last one second (never 0: callers take time % length)
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
    }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
}
