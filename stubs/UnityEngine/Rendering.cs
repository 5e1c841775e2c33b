// Stand-in for Unity's UnityEngine (not Unity's code): an orthographic Camera, renderers with plain bounds and visibility,
// sprites, textures, materials, gizmos (no-ops), audio clips and sources, and an Animator that only records what it is told.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        // first enabled Camera on an active scene object tagged "MainCamera"
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.cameras)
                    if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.InScene && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2f * orthographicSize) + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)), Vector3.forward); }

        // the world rectangle the camera sees
        internal bool Sees(Bounds b)
        {
            Vector3 p = transform.position;
            float h = orthographicSize, w = orthographicSize * aspect;
            return b.max.x >= p.x - w && b.min.x <= p.x + w && b.max.y >= p.y - h && b.min.y <= p.y + h;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool isVisible
        {
            get { Camera cam = Camera.main; return cam != null && enabled && gameObject.activeInHierarchy && gameObject.InScene && VisibleFrom(cam); }
        }
        [NonSerialized] internal bool visibilityKnown, lastVisible;
        internal bool VisibleFrom(Camera cam) { return cam.Sees(bounds); }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds
        {
            get
            {
                Vector3 size = sprite != null ? new Vector3(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit, 0f) : Vector3.zero;
                return new Bounds(transform.position, size);
            }
        }
    }

    public class Sprite : Object
    {
        Vector2 pivotNormalized;
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector2 pivot { get { return new Vector2(pivotNormalized.x * rect.width, pivotNormalized.y * rect.height); } }
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                return new Bounds(new Vector3((0.5f - pivotNormalized.x) * size.x, (0.5f - pivotNormalized.y) * size.y, 0f), size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var s = new Sprite { texture = texture, rect = rect, pivotNormalized = pivot, pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f };
            if ((object)texture != null) s.name = texture.name;
            return s;
        }
    }

    public enum TextureFormat { RGB24 = 3, ARGB32 = 5, RGBA32 = 4 }

    public class Texture : Object
    {
        protected Texture() { }
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Dictionary<long, Color> pixels = new Dictionary<long, Color>();
        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public void ReadPixels(Rect source, int destX, int destY) { } // there is no screen to read
        public void Apply() { }
        public Color GetPixel(int x, int y) { return pixels.TryGetValue(((long)x << 32) | (uint)y, out Color c) ? c : Color.clear; }
        public void SetPixel(int x, int y, Color color) { pixels[((long)x << 32) | (uint)y] = color; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Material(string name) { this.name = name; } // host-side
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
        }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing, paused;
        [NonSerialized] double startedAt, pausedAfter;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        float vol = 1f;
        public float pitch { get; set; } = 1f;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        // playing from Play() until Stop()/Pause(), or until the clip's length has passed (unscaled) when not looping
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.realtime - startedAt < clip.length); }
        }
        public void Play() { playing = true; paused = false; startedAt = Time.realtime; }
        public void Stop() { playing = false; paused = false; }
        public void Pause()
        {
            if (!isPlaying) return;
            paused = true;
            playing = false;
            pausedAfter = Time.realtime - startedAt;
        }
        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            playing = true;
            startedAt = Time.realtime - pausedAfter;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public float length { get { return 1f; } } // every state here lasts one second
        public bool IsName(string name) { return state != null && (name == state || name.EndsWith("." + state, StringComparison.Ordinal)); }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] public List<string> triggers = new List<string>(); // host-side: every trigger set, in order
        public string currentState; // host-side: the state named by the last Play
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetTrigger(string name) { triggers.Add(name); parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { currentState = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(currentState); }
    }

    // Called by the host (no state machine runs here)
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
