// Stand-in for Unity's rendering, physics and audio parts (not Unity): they hold state and draw
// nothing. Curves and gradients, renderers, textures, particles, the camera, ray casts against
// box colliders, audio sources and the mixer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0; outTangent = 0; }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    /// <summary>Hermite curve through its keys, clamped outside them, as Unity evaluates it.</summary>
    public class AnimationCurve
    {
        Keyframe[] curveKeys;

        public AnimationCurve() { curveKeys = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys) { curveKeys = keys.OrderBy(k => k.time).ToArray(); }

        public Keyframe[] keys => (Keyframe[])curveKeys.Clone();

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (curveKeys.Length == 0) return 0;
            if (time <= curveKeys[0].time) return curveKeys[0].value;
            Keyframe last = curveKeys[curveKeys.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (curveKeys[i].time < time) i++;
            Keyframe a = curveKeys[i - 1], b = curveKeys[i];
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        GradientColorKey[] colors = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        GradientAlphaKey[] alphas = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        /// <summary>Getting hands out a copy; setting takes one.</summary>
        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])colors.Clone(); } set { colors = (GradientColorKey[])value.Clone(); } }

        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])alphas.Clone(); } set { alphas = (GradientAlphaKey[])value.Clone(); } }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        internal Gradient Clone()
        {
            Gradient g = new Gradient();
            g.SetKeys(colors, alphas);
            return g;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> positions = new List<Vector3>();
        Gradient gradient = new Gradient();

        /// <summary>Growing keeps the points there and adds zeros; shrinking drops the last ones.</summary>
        public int positionCount
        {
            get { return positions.Count; }
            set
            {
                value = Math.Max(0, value);
                while (positions.Count > value) positions.RemoveAt(positions.Count - 1);
                while (positions.Count < value) positions.Add(Vector3.zero);
            }
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Count) throw new IndexOutOfRangeException("LineRenderer.GetPosition index " + index + " of " + positions.Count);
            return positions[index];
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Count) Debug.LogError("LineRenderer.SetPosition index out of bounds!");
            else positions[index] = position;
        }

        public Gradient colorGradient { get { return gradient.Clone(); } set { gradient = value.Clone(); } }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] pixels, shown;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
            shown = (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }

        /// <summary>
        /// Coordinates are not clamped or repeated here, unlike Unity, which applies the texture's
        /// wrap mode. An x past the width reads into the next row, and a point outside the array
        /// throws.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }

        /// <summary>Uploads the pixels; only then are they seen.</summary>
        public void Apply() { shown = (Color[])pixels.Clone(); }

        /// <summary>The pixel as it was last uploaded, for the host to print.</summary>
        public Color GetShownPixel(int x, int y) { return shown[y * width + x]; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are dropped here and only the texture is kept, unlike Unity, whose
        /// sprite keeps them as its rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    /// <summary>Particles are counted, not drawn: a burst while playing, gone a second after Stop or at once on Clear.</summary>
    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        [NonSerialized] bool playing;
        [NonSerialized] int particles;
        [NonSerialized] float sinceStop;

        public bool isPlaying => playing;
        public int particleCount => particles;

        internal override void DoAwake() { if (playOnAwake) Play(); }

        public void Play()
        {
            playing = true;
            particles = 8;
        }

        public void Stop()
        {
            playing = false;
            sinceStop = 0;
        }

        public void Clear() { particles = 0; }

        internal override void DoAnimate()
        {
            if (playing || particles == 0) return;
            sinceStop += Time.deltaTime;
            if (sinceStop >= 1f) particles = 0;
        }
    }

    /// <summary>Sounds are blank placeholders: a play lasts half a second and is counted.</summary>
    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        [NonSerialized] float playTime = -1;
        [NonSerialized] public int timesPlayed;

        public bool isPlaying => playTime >= 0;

        public void Play()
        {
            playTime = 0;
            timesPlayed++;
        }

        internal override void DoAnimate()
        {
            if (playTime < 0) return;
            playTime += Time.deltaTime;
            if (playTime >= 0.5f) playTime = -1;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        [NonSerialized] float setAspect;

        /// <summary>The screen's width over height, unless set.</summary>
        public float aspect { get { return setAspect > 0 ? setAspect : Screen.width / (float)Screen.height; } set { setAspect = value; } }

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled);

        /// <summary>
        /// This always maps as an orthographic camera looking along +z and ignores the camera's
        /// rotation, unlike Unity, which also handles rotated and perspective cameras. For example,
        /// with a screen 800 wide, size 5 and aspect 2, x = 600 gives p.x + 0.5 × 5 × 2 = p.x + 5.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
                p.y + (position.y / Screen.height * 2f - 1f) * orthographicSize, p.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    /// <summary>An axis-aligned box: center and size in the object's space, scaled but not turned.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public static class Physics
    {
        /// <summary>The nearest enabled BoxCollider on an active object that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default(RaycastHit);
            bool hit = false;
            foreach (BoxCollider box in Engine.components.OfType<BoxCollider>())
            {
                if (box.destroyed || !box.enabled || !box.gameObject.activeInHierarchy) continue;
                Vector3 c = box.transform.TransformPoint(box.center);
                Vector3 half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
                // A ray that starts inside a box keeps near at 0 and hits that box at distance 0,
                // unlike Unity, which does not report colliders the ray starts inside.
                float near = 0, far = maxDistance;
                bool inside = true;
                for (int axis = 0; axis < 3 && inside; axis++)
                {
                    float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis);
                    float min = Axis(c, axis) - Math.Abs(Axis(half, axis)), max = Axis(c, axis) + Math.Abs(Axis(half, axis));
                    if (Math.Abs(d) < 1e-8f)
                    {
                        inside = o >= min && o <= max;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    inside = near <= far;
                }
                if (!inside || (hit && near >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { point = ray.GetPoint(near), distance = near };
            }
            return hit;
        }

        static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset with the exposed parameters the host names, in decibels.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixer(params string[] exposedParameters)
        {
            foreach (string p in exposedParameters) exposed[p] = 0f;
        }

        public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }
    }
}
