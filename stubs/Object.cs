// Stand-in for Unity's object model (not Unity): Object with its destroyed-equals-null rule,
// Instantiate of prefabs, GameObject, Component, Behaviour and MonoBehaviour with coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// Only the short type name is used here, as in "Player (GameObject)", whereas Unity prints
        /// the full name with its namespace, "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Takes effect at the end of the frame; null does nothing.</summary>
        public static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            Engine.MarkDestroy(o);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone(original, parent, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, position, rotation);
        }

        static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = Serialization.CloneHierarchy(source, parent, position, rotation);
            if (original is GameObject) return copy as T;
            return copy.components[source.components.IndexOf(original as Component)] as T;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool live = true;
        bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Engine.Register(this);
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            transform = t;
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            List<GameObject> sub = Subtree();
            bool[] before = sub.Select(g => g.activeInHierarchy).ToArray();
            active = value;
            if (!live || Engine.loading) return;
            for (int i = 0; i < sub.Count; i++)
            {
                if (sub[i].activeInHierarchy == before[i]) continue;
                foreach (Component c in sub[i].components.ToList())
                {
                    if (value) Engine.Awaken(c);
                    else Engine.Disable(c);
                }
            }
        }

        internal List<GameObject> Subtree()
        {
            List<GameObject> list = new List<GameObject> { this };
            foreach (Transform child in transform.children.ToList()) list.AddRange(child.gameObject.Subtree());
            return list;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) is null) AddComponent(r.type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serialization.FillDefaults(c);
            components.Add(c);
            if (live) Engine.Register(c);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // Every parent is searched, whether active or not, unlike Unity, whose
            // GetComponentInParent skips inactive objects by default.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Calls the method of that name, of any accessibility, on every component.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool any = false;
            foreach (Component c in components.ToList()) any |= Messages.Send(c, methodName, value, value != null);
            if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        internal virtual void DoAwake() { }
        internal virtual void DoStart() { }
        internal virtual void DoUpdate() { }
        internal virtual void DoAnimate() { }
        internal virtual void DoLateUpdate() { }
        internal virtual void DoOnDestroy() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool onEnabled;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!gameObject.live || Engine.loading || !awoken || !gameObject.activeInHierarchy) return;
                onEnabled = value;
                if (value) Engine.Call(DoOnEnable);
                else Engine.Call(DoOnDisable);
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;

        internal virtual void DoOnEnable() { }
        internal virtual void DoOnDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        void Message(string name)
        {
            System.Reflection.MethodInfo m = Messages.Find(GetType(), name);
            if (m != null) m.Invoke(this, null);
        }

        internal override void DoAwake() { Message("Awake"); }
        internal override void DoOnEnable() { Message("OnEnable"); }
        internal override void DoOnDisable() { Message("OnDisable"); }
        internal override void DoStart() { Message("Start"); }
        internal override void DoUpdate() { Message("Update"); }
        internal override void DoLateUpdate() { Message("LateUpdate"); }
        internal override void DoOnDestroy() { Message("OnDestroy"); }

        public static void print(object message) { Debug.Log(message); }

        /// <summary>Runs the routine at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Engine.running.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.running.Where(c => c.owner == this).ToList()) co.Finish(false);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Resumes each frame on null or WaitForFixedUpdate, after the time on WaitForSeconds,
    /// and at once when a Coroutine it waits for ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        bool done;
        int lastStep = -1;
        double resumeAt;
        Coroutine waitingFor, waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void StepIfReady()
        {
            if (done || lastStep == Engine.frameCount || waitingFor != null) return;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) { Finish(false); return; }
            if (Engine.time + 1e-6 < resumeAt) return;
            Step();
        }

        internal void Step()
        {
            lastStep = Engine.frameCount;
            while (true)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Engine.Report(e); more = false; }
                if (done) return;
                if (!more) { Finish(true); return; }
                object y = routine.Current;
                if (y is Coroutine c)
                {
                    if (c.done) continue;
                    waitingFor = c;
                    c.waiter = this;
                }
                else if (y is WaitForSeconds w) resumeAt = Engine.time + w.seconds;
                else resumeAt = 0;
                return;
            }
        }

        internal void Finish(bool resumeWaiter)
        {
            if (done) return;
            done = true;
            Engine.running.Remove(this);
            Coroutine w = waiter;
            waiter = null;
            if (resumeWaiter && w != null && !w.done)
            {
                w.waitingFor = null;
                w.Step();
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
