// Stand-in for the Unity engine: textures, sprites, sounds, file loading (WWW), animators, particles, audio mixer and timelines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>Size in world units of 100 pixels.</summary>
        public Bounds bounds { get; private set; }

        /// <summary>
        /// The pivot argument is ignored, so the bounds are always centred on zero. In Unity the
        /// bounds centre moves with the pivot and is zero only for a centred pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => new Sprite
        {
            texture = texture,
            rect = rect,
            bounds = new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)),
        };
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        /// <summary>
        /// The channels and stream arguments are dropped. Unity's clip keeps its channel count.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>Plays a clip for the clip's length of game time.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] float m_StartTime;
        [NonSerialized] bool m_Playing;
        public AudioClip clip { get; set; }
        public bool isPlaying => m_Playing && isActiveAndEnabled && clip != null && Time.time - m_StartTime < clip.length;
        public void Play() { m_Playing = true; m_StartTime = Time.time; }
        public void Stop() => m_Playing = false;
    }

    /// <summary>Reads a file:// URL: a PNG as a texture of its size, an OGG Vorbis file as a clip of its length.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Path;
        public string error { get; }
        public byte[] bytes { get; }
        /// <summary>
        /// The file is read in full inside the constructor, so loading has always finished here.
        /// Unity's WWW loads in the background, and isDone can be false at first.
        /// </summary>
        public bool isDone => true;
        public override bool keepWaiting => false;

        public WWW(string url)
        {
            if (!url.StartsWith("file://")) { error = "only file URLs are read here: " + url; return; }
            m_Path = Uri.UnescapeDataString(url.Substring("file://".Length));
            try { bytes = File.ReadAllBytes(m_Path); }
            catch (Exception e) { error = e.Message; }
        }

        string FileName => Path.GetFileNameWithoutExtension(m_Path ?? "");

        public Texture2D texture
        {
            get
            {
                // PNG: 8-byte signature, then the IHDR chunk whose data starts with width and height.
                if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G')
                    return new Texture2D(8, 8) { name = "?" };
                return new Texture2D(BigEndian(16), BigEndian(20)) { name = FileName };
            }
        }

        int BigEndian(int at) => bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];

        public AudioClip GetAudioClipCompressed()
        {
            // Ogg Vorbis: the identification header gives channels and sample rate; the last page's
            // granule position is the number of samples.
            if (bytes == null || bytes.Length < 40 || bytes[0] != 'O' || bytes[1] != 'g' || bytes[2] != 'g' || bytes[3] != 'S')
                throw new InvalidDataException("not an Ogg file: " + m_Path);
            int header = 27 + bytes[26];
            int channels = bytes[header + 11];
            int rate = BitConverter.ToInt32(bytes, header + 12);
            long granule = 0;
            for (int i = bytes.Length - 27; i >= 0; i--)
                if (bytes[i] == 'O' && bytes[i + 1] == 'g' && bytes[i + 2] == 'g' && bytes[i + 3] == 'S') { granule = BitConverter.ToInt64(bytes, i + 6); break; }
            return AudioClip.Create(FileName, (int)granule, channels, rate, false);
        }

        public void Dispose() { }
    }

    public struct AnimatorStateInfo
    {
        public string name { get; internal set; }
    }

    /// <summary>Called by an Animator when one of its states is played.</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Keeps its parameters and set triggers. Animation events are stood for by clip events the
    /// host attaches: a method sent to the object some time after a trigger is set (which then consumes it);
    /// with no method, the clip just ends then. A transition the host attaches takes a trigger at once
    /// into a state (consuming it), as a transition from any state does.</summary>
    public class Animator : Behaviour
    {
        [Serializable] public class Parameter { public string name; public float value; public bool isTrigger; }
        [Serializable] public class ClipEvent { public string trigger; public float delay; public string method; }
        [Serializable] public class StateBehaviour { public string state; public StateMachineBehaviour behaviour; }
        [Serializable] public class Transition { public string trigger; public string state; }

        [SerializeField] List<Parameter> m_Parameters = new List<Parameter>();
        [SerializeField] List<ClipEvent> m_ClipEvents = new List<ClipEvent>();
        [SerializeField] List<Transition> m_Transitions = new List<Transition>();
        [SerializeField] List<StateBehaviour> m_Behaviours = new List<StateBehaviour>();
        [SerializeField] string m_State = "";
        [NonSerialized] readonly List<KeyValuePair<float, ClipEvent>> m_Pending = new List<KeyValuePair<float, ClipEvent>>();
        [NonSerialized] readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();

        public string CurrentState => m_State;
        public IEnumerable<Parameter> Parameters => m_Parameters;
        public void AddClipEvent(string trigger, float delay, string method) => m_ClipEvents.Add(new ClipEvent { trigger = trigger, delay = delay, method = method });
        /// <summary>Attaches a state behaviour to a state ("" for every state).</summary>
        public void AddBehaviour(string state, StateMachineBehaviour behaviour) => m_Behaviours.Add(new StateBehaviour { state = state, behaviour = behaviour });
        public void AddTransition(string trigger, string state) => m_Transitions.Add(new Transition { trigger = trigger, state = state });

        Parameter Param(string name, bool create)
        {
            var p = m_Parameters.FirstOrDefault(x => x.name == name);
            if (p == null && create) m_Parameters.Add(p = new Parameter { name = name });
            return p;
        }

        public void SetTrigger(string name)
        {
            // A trigger name that no parameter has yet becomes a new parameter. Unity instead logs
            // that the parameter does not exist and changes nothing.
            var p = Param(name, true);
            p.isTrigger = true; p.value = 1;
            foreach (var e in m_ClipEvents.Where(e => e.trigger == name))
                m_Pending.Add(new KeyValuePair<float, ClipEvent>(Time.time + e.delay, e));
            var to = m_Transitions.FirstOrDefault(t => t.trigger == name);
            if (to != null) { p.value = 0; Play(to.state); }
        }
        public void ResetTrigger(string name) { var p = Param(name, false); if (p != null && p.isTrigger) p.value = 0; }
        public void SetBool(string name, bool value) => Param(name, true).value = value ? 1 : 0;
        public void SetFloat(string name, float value) => Param(name, true).value = value;
        public void SetInteger(string name, int value) => Param(name, true).value = value;
        public int GetInteger(string name) => (int)(Param(name, false)?.value ?? 0);
        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1 : 0;

        public void Play(string stateName)
        {
            // The state switch and every matching OnStateEnter happen during this call, and the
            // layer passed is always 0. In Unity, OnStateEnter runs when the Animator next
            // updates.
            m_State = stateName;
            foreach (var b in m_Behaviours.Where(b => b.state == "" || b.state == stateName).ToList())
                b.behaviour.OnStateEnter(this, new AnimatorStateInfo { name = stateName }, 0);
        }

        internal override void EngineUpdate()
        {
            foreach (var due in m_Pending.Where(p => p.Key <= Time.time).ToList())
            {
                m_Pending.Remove(due);
                ResetTrigger(due.Value.trigger);
                if (due.Value.method != null) gameObject.SendMessage(due.Value.method);
            }
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    public class Material : Object { }

    /// <summary>A particle effect that stays alive for its duration after it starts running.</summary>
    public class ParticleSystem : Behaviour
    {
        [SerializeField] float m_Duration = 1;
        [NonSerialized] float m_StartTime;
        public float duration { get => m_Duration; set => m_Duration = value; }
        internal override void EngineEnable() => m_StartTime = Time.time;
        public bool IsAlive(bool withChildren = true) =>
            (isActiveAndEnabled && Time.time - m_StartTime < m_Duration)
            || (withChildren && GetComponentsInChildren<ParticleSystem>().Any(p => p != this && p.IsAlive(false)));
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        public IReadOnlyDictionary<string, float> Values => m_Values;
        /// <summary>
        /// Any name is stored and true is returned. Unity's mixer returns false for a name that is
        /// not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get; set; }
    }

    /// <summary>Plays its timeline asset for the asset's duration, from when it starts running if playOnAwake.</summary>
    public class PlayableDirector : Behaviour
    {
        [SerializeField] PlayableAsset m_Asset;
        [SerializeField] bool m_PlayOnAwake = true;
        public PlayableAsset playableAsset { get => m_Asset; set => m_Asset = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public PlayState state { get; private set; }
        public double time { get; set; }

        internal override void EngineEnable() { if (m_PlayOnAwake && m_Asset != null) Play(); }
        public void Play() { if (m_Asset != null) state = PlayState.Playing; }
        public void Pause() => state = PlayState.Paused;
        public void Stop() { state = PlayState.Paused; time = 0; }

        internal override void EngineUpdate()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= m_Asset.duration) Stop();
        }
    }
}
