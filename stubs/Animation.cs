// Stand-in for Unity's Animator and Timeline (not Unity). Animation clips are art and are not
// written: in their place the host gives an animator named clips, each a length and a list of
// events, and a director a timeline of signals and clips.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public object parameter;

        public AnimationEvent(float time, string functionName, object parameter = null)
        {
            this.time = time;
            this.functionName = functionName;
            this.parameter = parameter;
        }
    }

    public class AnimationClip
    {
        public string name;
        public float length;
        public AnimationEvent[] events;
    }

    /// <summary>Keeps its parameters and state; a trigger or Play of a clip's name runs that clip,
    /// sending each event it passes to the object. A trigger with no clip to start stays set.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        /// <summary>The state the object enters when enabled; its clip, if any, starts then.</summary>
        public string entryState;
        public Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        [NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] string state;
        [NonSerialized] AnimationClip clip;
        [NonSerialized] float clipTime;
        [NonSerialized] bool fresh;

        public string currentState => state;
        public bool isPlayingClip => clip != null;
        public IReadOnlyDictionary<string, object> Parameters => parameters;

        public void AddClip(string name, float length, params AnimationEvent[] events)
        {
            clips[name] = new AnimationClip { name = name, length = length, events = events };
        }

        public void SetTrigger(string name)
        {
            if (clips.ContainsKey(name) && (clip == null || clip.name != name)) Play(name, -1, 0f);
            else parameters[name] = true;
        }

        public void ResetTrigger(string name) { parameters.Remove(name); }

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }

        public void SetInteger(string name, int value) { parameters[name] = value; }

        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }

        public void SetFloat(string name, float value) { parameters[name] = value; }

        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }

        /// <summary>
        /// The layer argument is ignored here, unlike Unity, which plays the state on the given
        /// layer.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
            clips.TryGetValue(stateName, out clip);
            if (clip != null) Begin(float.IsInfinity(normalizedTime) ? 0f : normalizedTime * clip.length);
        }

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            state = stateName;
            clips.TryGetValue(stateName, out clip);
            if (clip != null) Begin(float.IsInfinity(fixedTime) ? 0f : fixedTime);
        }

        void Begin(float at)
        {
            parameters.Remove(state);
            clipTime = at;
            fresh = true;
        }

        internal override void DoOnEnable()
        {
            if (!string.IsNullOrEmpty(entryState)) Play(entryState, 0, 0f);
        }

        internal override void DoOnDisable()
        {
            clip = null;
            state = null;
            parameters.Clear();
        }

        internal override void DoAnimate()
        {
            if (clip == null) return;
            AnimationClip playing = clip;
            float from = clipTime, to = Mathf.Clamp(clipTime + Time.deltaTime * speed, 0f, playing.length);
            bool first = fresh;
            fresh = false;
            clipTime = to;
            foreach (AnimationEvent e in playing.events.OrderBy(e => speed >= 0 ? e.time : -e.time))
            {
                bool passed = speed >= 0 ? (e.time > from || first && e.time == from) && e.time <= to : e.time < from && e.time >= to;
                if (passed && clip == playing && gameObject.activeInHierarchy) gameObject.SendMessage(e.functionName, e.parameter);
            }
            if (clip != playing || (speed >= 0 ? to < playing.length : to > 0)) return;
            clip = null;
            string next = parameters.Keys.FirstOrDefault(k => clips.ContainsKey(k) && parameters[k] is bool b && b);
            if (next != null) Play(next, -1, 0f);
        }
    }
}

namespace UnityEngine.Playables
{
    /// <summary>
    /// Empty here, unlike Unity's PlayableGraph, a handle to a graph of playables that is created
    /// and destroyed through PlayableGraph.Create and Destroy.
    /// </summary>
    public struct PlayableGraph { }

    public struct FrameData { }

    public struct Playable
    {
        internal PlayableBehaviour behaviour;

        public static Playable Null => default(Playable);
    }

    public class PlayableBehaviour
    {
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        T behaviour;

        /// <summary>A new behaviour with the template's serialized fields copied in.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            T b = new T();
            if (template != null)
                foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) f.SetValue(b, f.GetValue(template));
            return new ScriptPlayable<T> { behaviour = b };
        }

        public static implicit operator Playable(ScriptPlayable<T> p) { return new Playable { behaviour = p.behaviour }; }
    }

    public class ScriptableObject : Object { }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public enum PlayState { Paused, Playing }

    /// <summary>Plays its timeline: signals are raised as their time passes; each clip's playable is
    /// made once and its behaviour gets ProcessFrame each frame the clip runs, with the bound object.</summary>
    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;
        [NonSerialized] double now;
        [NonSerialized] bool playing, fresh;
        [NonSerialized] Dictionary<TimelineClip, Playable> made = new Dictionary<TimelineClip, Playable>();

        public double time => now;
        public PlayState state => playing ? PlayState.Playing : PlayState.Paused;

        public void Play()
        {
            now = 0;
            playing = true;
            fresh = true;
            made.Clear();
        }

        internal override void DoAnimate()
        {
            TimelineAsset timeline = playableAsset as TimelineAsset;
            if (!playing || timeline == null) return;
            double from = now, to = Math.Min(now + Time.deltaTime, timeline.duration);
            bool first = fresh;
            fresh = false;
            now = to;
            foreach (TimelineClip c in timeline.clips)
            {
                if (c.start > to || c.start + c.duration < from || (!first && c.start + c.duration == from)) continue;
                if (!made.TryGetValue(c, out Playable p)) made[c] = p = c.asset.CreatePlayable(default(PlayableGraph), gameObject);
                if (p.behaviour == null) continue;
                float local = (float)Math.Min(1.0, (to - c.start) / c.duration);
                if (c.animatedField != null) p.behaviour.GetType().GetField(c.animatedField).SetValue(p.behaviour, c.curve.Evaluate(local));
                p.behaviour.ProcessFrame(p, default(FrameData), c.binding);
            }
            foreach (TimelineSignal s in timeline.signals)
                if ((s.time > from || first && s.time == from) && s.time <= to) s.onSignal.Invoke();
            if (now >= timeline.duration) playing = false;
        }
    }
}

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TrackClipTypeAttribute : Attribute
    {
        /// <summary>
        /// The clip type is dropped here; Unity's attribute keeps it in a field.
        /// </summary>
        public TrackClipTypeAttribute(Type clipClass) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TrackBindingTypeAttribute : Attribute
    {
        /// <summary>
        /// The binding type is dropped here; Unity's attribute keeps it in a field.
        /// </summary>
        public TrackBindingTypeAttribute(Type type) { }
    }

    public class TrackAsset : PlayableAsset
    {
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return Playable.Null; }
    }

    public class TimelineSignal
    {
        public double time;
        public UnityEvent onSignal = new UnityEvent();
    }

    /// <summary>A clip of a track: its asset, its span and bound object, and optionally one field of its
    /// behaviour that the clip animates along a curve over the clip's 0 to 1.</summary>
    public class TimelineClip
    {
        public PlayableAsset asset;
        public double start, duration;
        public Object binding;
        public string animatedField;
        public AnimationCurve curve;
    }

    public class TimelineAsset : PlayableAsset
    {
        public double duration;
        public List<TimelineSignal> signals = new List<TimelineSignal>();
        public List<TimelineClip> clips = new List<TimelineClip>();

        /// <summary>
        /// Returns Playable.Null here, while Unity's TimelineAsset builds the playable that plays
        /// its tracks; PlayableDirector above reads the asset's lists directly instead.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return Playable.Null; }
    }
}
