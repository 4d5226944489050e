// Stand-in for the Unity engine, written from the calls in src/: sound, particles, materials, the
// animator with its clip events, the camera and the terrain. Nothing is heard or drawn; each keeps
// the state that the scripts read back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Unity's AudioClip has no public constructor and is made with AudioClip.Create. This one
        /// takes the name and the length in seconds directly, and isPlaying measures against that
        /// length.
        /// </summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    /// <summary>A non-looping source stops playing once its clip's length has passed.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_Loop;
        private bool m_Playing;
        private bool m_Paused;
        private float m_StartTime;
        private float m_PausedAt;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null || !isActiveAndEnabled)
                    return false;
                // Pitch is ignored here, so a clip 2 seconds long started at 10 stops counting as
                // playing at 12 even at pitch 2. In Unity, pitch changes playback speed.
                return m_Loop || Time.unscaledTime - m_StartTime < m_Clip.length;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!isPlaying)
                return;
            m_Paused = true;
            m_PausedAt = Time.unscaledTime;
        }

        public void UnPause()
        {
            if (!m_Paused)
                return;
            m_Paused = false;
            m_StartTime += Time.unscaledTime - m_PausedAt;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null)
                Play();
        }

        private void OnDisable() { Stop(); }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, Color> pair in source.m_Colors)
                m_Colors[pair.Key] = pair.Value;
        }

        public Color GetColor(string propertyName)
        {
            return m_Colors.TryGetValue(propertyName, out Color color) ? color : Color.clear;
        }

        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
    }

    /// <summary>Plays from the moment it is enabled for main.duration, or on and on when looping.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] private MinMaxCurve m_StartSize = 1f;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] private MinMaxGradient m_StartColor = Color.white;
        private float m_PlayStartTime;

        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying
        {
            get { return gameObject.activeInHierarchy && (m_Loop || Time.time - m_PlayStartTime < m_Duration); }
        }

        private void OnEnable() { m_PlayStartTime = Time.time; }

        /// <summary>Writes straight through to its particle system, although it is a struct.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
            public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private float m_Constant;

            public float constant { get { return m_Constant; } set { m_Constant = value; } }

            /// <summary>
            /// Only the constant mode is kept; Unity's curve and random modes have no counterpart
            /// in this stub.
            /// </summary>
            public static implicit operator MinMaxCurve(float constant) { MinMaxCurve curve = new MinMaxCurve(); curve.m_Constant = constant; return curve; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private Color m_Color;

            public Color color { get { return m_Color; } set { m_Color = value; } }

            public static implicit operator MinMaxGradient(Color color) { MinMaxGradient gradient = new MinMaxGradient(); gradient.m_Color = color; return gradient; }
        }
    }

    public class ParticleSystemRenderer : Component
    {
        [SerializeField] private Material m_SharedMaterial;
        private Material m_Material;

        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; m_Material = null; } }

        /// <summary>This renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (m_Material == null)
                    m_Material = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material();
                return m_Material;
            }
        }
    }

    /// <summary>The stand-in for an animation clip's event: a method called by name with an int,
    /// time seconds after the trigger that plays the clip.</summary>
    public class AnimationEvent
    {
        public string functionName { get; set; }
        public int intParameter { get; set; }
        public float time { get; set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, AnimationEvent[]> m_TriggerEvents = new Dictionary<string, AnimationEvent[]>();
        private readonly List<(float, AnimationEvent)> m_Scheduled = new List<(float, AnimationEvent)>();

        public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool value) && value; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        /// <summary>Host: ties a trigger to the events of the clip it plays.</summary>
        public void BindTrigger(string trigger, params AnimationEvent[] events) { m_TriggerEvents[trigger] = events; }

        public void SetTrigger(string name)
        {
            if (!m_TriggerEvents.TryGetValue(name, out AnimationEvent[] events))
                return;
            foreach (AnimationEvent e in events)
                m_Scheduled.Add((Time.time + e.time, e));
        }

        private void Update()
        {
            List<(float, AnimationEvent)> due = m_Scheduled.Where(s => s.Item1 <= Time.time).ToList();
            m_Scheduled.RemoveAll(s => s.Item1 <= Time.time);
            foreach ((float _, AnimationEvent e) in due)
            {
                foreach (MonoBehaviour receiver in gameObject.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    // Only methods taking a single int are found, so an event method with no
                    // parameter is never called here, while Unity also calls parameterless event
                    // methods.
                    MethodInfo method = receiver.GetType().GetMethod(e.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(int) }, null);
                    if (method != null)
                        method.Invoke(receiver, new object[] { e.intParameter });
                }
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        /// <summary>Perspective projection onto Screen.width x Screen.height; z is the depth.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = Math.Abs(local.z) < 1e-4f ? 1e-4f : local.z;
            float focal = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            float x = local.x / depth * focal / aspect;
            float y = local.y / depth * focal;
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public class Terrain : Component
    {
        public Terrain leftNeighbor { get; private set; }
        public Terrain topNeighbor { get; private set; }
        public Terrain rightNeighbor { get; private set; }
        public Terrain bottomNeighbor { get; private set; }

        public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom)
        {
            leftNeighbor = left;
            topNeighbor = top;
            rightNeighbor = right;
            bottomNeighbor = bottom;
        }
    }
}
