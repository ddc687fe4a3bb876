// Stands in for the Unity engine's audio, particles, rendering and cameras: plain state that the
// game code sets and a host can read. Nothing is drawn or heard; sounds are reported to the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second unless this field is set, whereas Unity's AudioClip.length
        /// is read-only and comes from the clip's audio data.
        /// </summary>
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] float startedAt = -1f;
        [NonSerialized] bool playing, awoken;

        /// <summary>Once, when the source first comes alive on an active object: plays its clip if told to.</summary>
        internal void Awake()
        {
            if (awoken || !gameObject.activeInHierarchy) return;
            awoken = true;
            if (playOnAwake && clip && enabled) Play();
        }

        public bool isPlaying
        {
            get { return playing && (loop || clip == null || Time.time - startedAt < clip.length); }
        }
        public void Play()
        {
            playing = true;
            startedAt = Time.time;
            Engine.Report("play " + (clip ? clip.name : "nothing") + (loop ? " (loop)" : "") + " on " + gameObject.name);
        }
        public void Stop()
        {
            if (playing) Engine.Report("stop " + (clip ? clip.name : "nothing") + " on " + gameObject.name);
            playing = false;
        }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
        {
            // The volume scale is ignored, and the call only reports the sound.
            Engine.Report("play one shot " + (c ? c.name : "nothing") + " on " + gameObject.name);
        }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f)
        {
            Engine.Report("play " + (c ? c.name : "nothing") + " at " + position);
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioLowPassFilter : Behaviour { }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying { get { return playing; } }
        public void Play(bool withChildren = true) { Each(withChildren, p => p.playing = true); }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // The stop behaviour is ignored, so both values only turn playing off, whereas Unity's
            // StopEmittingAndClear also removes the particles already emitted.
            Each(withChildren, p => p.playing = false);
        }
        void Each(bool withChildren, Action<ParticleSystem> a)
        {
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) a(p);
            else a(this);
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    /// <summary>Colours by property id; a material has the properties that were set on it.</summary>
    public class Material : Object
    {
        internal Dictionary<int, Color> colors = new Dictionary<int, Color>();
        public Material() { }
        public Material(Material source) { name = source.name; colors = new Dictionary<int, Color>(source.colors); }
        public bool HasProperty(int id) { return colors.ContainsKey(id); }
        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
        public void SetColor(int id, Color c) { colors[id] = c; }
        public void SetColor(string name, Color c) { SetColor(Shader.PropertyToID(name), c); }
        public Color GetColor(int id) { return colors.TryGetValue(id, out var c) ? c : default(Color); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        [NonSerialized] Material instance;
        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (instance == null && sharedMaterial != null) instance = new Material(sharedMaterial);
                return instance;
            }
            set { instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] points = new Vector3[0];
        public bool useWorldSpace = true;
        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, value); }
        }
        public void SetPosition(int i, Vector3 p) { points[i] = p; }
        public Vector3 GetPosition(int i) { return points[i]; }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Engine.live.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// DrawLine and DrawWireSphere draw nothing here, whereas Unity draws them in the scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawWireSphere(Vector3 c, float r) { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
