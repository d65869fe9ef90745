// Stand-in for the Unity player loop (not Unity): the live scene's objects, the frame order the
// scripts rely on, coroutines, end-of-frame destruction, the log and scene loading by index.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this, unlike Unity, where the time between frames
        /// is measured and varies.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        internal static bool loading;
        internal static int frameCount;
        internal static double time;
        static int sceneFrames;
        static int? pendingScene;

        /// <summary>Debug.Log lines not yet taken by the host.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions the scripts threw; Unity logs these and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Builds scene objects for a build index; set by the host.</summary>
        public static Action<int> SceneBuilder;
        public static int SceneIndex { get; private set; }
        public static bool QuitRequested;
        /// <summary>Where Application.persistentDataPath points; tests set a temporary folder.</summary>
        public static string DataPath;

        public static IEnumerable<GameObject> Roots => objects.Where(g => g.transform.parent == null).ToList();

        public static void LoadScene(int index)
        {
            // Old objects are only flagged destroyed: OnDisable and OnDestroy are not called,
            // unlike Unity, which calls both when a scene unloads.
            foreach (GameObject g in objects.ToList())
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            running.Clear();
            toDestroy.Clear();
            pendingScene = null;
            loading = true;
            try { SceneBuilder(index); }
            finally { loading = false; }
            SceneIndex = index;
            sceneFrames = 0;
            foreach (GameObject g in objects.ToList())
            {
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components.ToList()) Awaken(c);
            }
        }

        internal static void RequestScene(int index) { pendingScene = index; }

        /// <summary>Runs one frame: Start, Update, coroutines, animation, LateUpdate, destruction.</summary>
        public static void Frame()
        {
            RunStarts();
            List<Component> all = components.ToList();
            foreach (Component c in all) if (Runs(c) && c.started) Call(c.DoUpdate);
            foreach (Coroutine co in running.ToList()) co.StepIfReady();
            foreach (Component c in components.ToList()) if (Runs(c) && c.awoken) Call(c.DoAnimate);
            foreach (Component c in components.ToList()) if (Runs(c) && c.started) Call(c.DoLateUpdate);
            // RemoteSettings completion is raised after the first frame of every scene here; Unity
            // raises it when a fetch of the settings from the server ends.
            if (++sceneFrames == 1) Call(RemoteSettings.RaiseCompleted);
            DestroyPending();
            frameCount++;
            time += FrameTime;
            Input.EndFrame();
            if (pendingScene.HasValue) LoadScene(pendingScene.Value);
        }

        /// <summary>Calls Start on the running components that have not had it yet.</summary>
        public static void RunStarts()
        {
            foreach (Component c in components.ToList())
            {
                if (Runs(c) && c.awoken && !c.started)
                {
                    c.started = true;
                    Call(c.DoStart);
                }
            }
        }

        public static void Wait(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / FrameTime - 0.001f);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        static bool Runs(Component c)
        {
            return !c.destroyed && c.gameObject.live && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        internal static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Errors.Add(e);
            Log.Add("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        internal static void Register(GameObject g) { objects.Add(g); }

        internal static void Register(Component c)
        {
            components.Add(c);
            if (!loading && c.gameObject.live && c.gameObject.activeInHierarchy) Awaken(c);
        }

        internal static void Awaken(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c.DoAwake);
            }
            if (c is Behaviour b && b.enabled && !b.onEnabled && c.gameObject.activeInHierarchy)
            {
                b.onEnabled = true;
                Call(b.DoOnEnable);
            }
        }

        internal static void Disable(Component c)
        {
            if (c is Behaviour b && b.onEnabled)
            {
                b.onEnabled = false;
                Call(b.DoOnDisable);
            }
            if (c is MonoBehaviour m) m.StopAllCoroutines();
        }

        internal static void MarkDestroy(Object o)
        {
            if (!toDestroy.Contains(o)) toDestroy.Add(o);
        }

        static void DestroyPending()
        {
            List<Object> now = toDestroy.ToList();
            toDestroy.Clear();
            foreach (Object o in now)
            {
                if (o.destroyed) continue;
                if (o is GameObject g)
                {
                    foreach (GameObject d in g.Subtree())
                        foreach (Component c in d.components.ToList()) DestroyComponent(c);
                    foreach (GameObject d in g.Subtree())
                    {
                        d.destroyed = true;
                        objects.Remove(d);
                    }
                    g.transform.DetachFromParent();
                }
                else if (o is Component c)
                {
                    DestroyComponent(c);
                    c.gameObject.components.Remove(c);
                }
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.gameObject.live && c.gameObject.activeInHierarchy) Disable(c);
            if (c is MonoBehaviour m) m.StopAllCoroutines();
            if (c.awoken) Call(c.DoOnDestroy);
            c.destroyed = true;
            components.Remove(c);
        }

        /// <summary>Takes an object built by the host out of the scene, to serve as a prefab.</summary>
        public static GameObject MakePrefab(GameObject g)
        {
            foreach (GameObject d in g.Subtree())
            {
                d.live = false;
                objects.Remove(d);
                foreach (Component c in d.components) components.Remove(c);
            }
            return g;
        }

        /// <summary>Finds a live object by its path of names from a scene root, e.g. "Canvas/Menu".</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject root in Roots)
            {
                if (root.name != parts[0]) continue;
                Transform t = root.transform;
                for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
                if (t != null) return t.gameObject;
            }
            return null;
        }
    }

    /// <summary>Finds and calls the messages Unity sends by name (Awake, Update, animation events).</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type t, string name, bool withArgument = false)
        {
            if (cache.TryGetValue((t, name + withArgument), out MethodInfo found)) return found;
            for (Type s = t; s != null && s != typeof(MonoBehaviour) && s != typeof(object); s = s.BaseType)
            {
                found = s.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length == (withArgument ? 1 : 0)).FirstOrDefault();
                if (found != null) break;
            }
            cache[(t, name + withArgument)] = found;
            return found;
        }

        /// <summary>Calls the method of that name: with the argument where it takes one, else without.</summary>
        internal static bool Send(Component c, string name, object arg, bool hasArg)
        {
            MethodInfo one = Find(c.GetType(), name, true);
            MethodInfo none = Find(c.GetType(), name);
            if (one != null && (hasArg || none == null))
            {
                ParameterInfo p = one.GetParameters()[0];
                object value = !hasArg ? p.DefaultValue : arg == null || p.ParameterType.IsInstanceOfType(arg) ? arg : Convert.ChangeType(arg, p.ParameterType);
                Engine.Call(() => one.Invoke(c, new[] { value }));
                return true;
            }
            if (none == null) return false;
            Engine.Call(() => none.Invoke(c, null));
            return true;
        }
    }
}
