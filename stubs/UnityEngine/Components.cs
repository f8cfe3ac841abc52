// Stand-in for Unity's rendering, audio, physics and effect components and assets (UnityEngine,
// UnityEngine.Audio): only the members src/ calls. Nothing is drawn or heard; state is kept so that
// the scripts read back what they set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // ---- assets (blank: missing art is blank)
    public class AudioClip : Object { }
    public class Sprite : Object { }
    public class Texture2D : Object { }
    public class Material : Object
    {
        public Color color = Color.white;
    }

    // ---- renderers
    public class Renderer : Component
    {
        Material[] mats;
        public Material material
        {
            get => materials[0];
            set => materials = new[] { value };
        }
        // a blank renderer answers with as many blank materials as a blank array holds (rule 1)
        public Material[] materials
        {
            // Unlike Unity, where each read of materials returns a new array of instanced copies,
            // this getter hands back the stored array itself, so writing into it changes the
            // renderer without assigning it back.
            get => mats ??= Enumerable.Range(0, Host.BlankCount).Select(i => new Material { name = name + i }).ToArray();
            set => mats = value;
        }
        internal override Component cloneComponent()
        {
            var r = (Renderer)base.cloneComponent();
            r.mats = mats?.Select(m => (Material)m.cloneAsset()).ToArray();
            return r;
        }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        // a blank line has as many points as the scripts set
        public void SetPosition(int index, Vector3 p)
        {
            // An index past the end grows the line here; in Unity the count is set by
            // positionCount, and SetPosition does not add points.
            if (index >= points.Length) Array.Resize(ref points, index + 1);
            points[index] = p;
        }
        public Color startColor = Color.white, endColor = Color.white;
        internal override Component cloneComponent()
        {
            var r = (LineRenderer)base.cloneComponent();
            r.points = (Vector3[])points.Clone();
            return r;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, string> layers = new Dictionary<int, string>();
        public void Play(string stateName, int layer = 0) => layers[layer] = stateName;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        /// <summary>
        /// The whole force is added to velocity at once, ignoring mass and time step, unlike
        /// Unity's default ForceMode.Force.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force;
        public void Sleep() => velocity = angularVelocity = Vector3.zero;
        public void WakeUp() { }
    }

    public class ParticleSystem : Component
    {
        float rate = 10f;
        Burst[] bursts = new Burst[0];
        Color startColor = Color.white;

        public void Play() { }
        public void Clear() { }
        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve(f);
        }
        public struct Burst
        {
            public float time; public short count;
            public Burst(float time, short count) { this.time = time; this.count = count; }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value.constant; }
            public void SetBursts(Burst[] b) => ps.bursts = b;
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value.color; }
        }
    }

    // ---- audio: a blank clip is silence that does not end by itself (rule 5)
    public struct AudioConfiguration
    {
        public int dspBufferSize;
    }

    public static class AudioSettings
    {
        static AudioConfiguration config = new AudioConfiguration { dspBufferSize = 512 };
        public static AudioConfiguration GetConfiguration() => config;
        public static bool Reset(AudioConfiguration c) { config = c; return true; }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time;
        float delay = -1f;
        bool paused;

        // Play restarts the clip, or resumes it after Pause
        public void Play()
        {
            if (!paused) time = 0f;
            paused = false; delay = -1f;
            if (!playing.Contains(this)) playing.Add(this);
        }
        public void PlayDelayed(float d) { Play(); delay = d; }
        public void Stop() { playing.Remove(this); time = 0f; paused = false; }
        public void Pause() { paused = playing.Remove(this); }

        internal static void advance()
        {
            foreach (var s in playing.ToList())
            {
                if (s.destroyed) { playing.Remove(s); continue; }
                if (s.delay >= 0f) { s.delay -= Time.deltaTime; if (s.delay <= 0f) s.delay = -1f; continue; }
                s.time += Time.deltaTime * s.pitch;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Always returns true here; Unity returns false when the mixer has no exposed parameter of
        /// that name.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
    }
}
