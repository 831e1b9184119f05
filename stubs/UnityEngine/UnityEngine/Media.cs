// Stands in for Unity's audio and animation so this project's code runs without the engine. There
// is no sound device: clips are named lengths, and each one-shot is recorded for the host to show.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary> A silent clip of lengthSamples / frequency seconds. </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour, ITicking
    {
        /// <summary> Every one-shot played, with the volume it played at, oldest first. </summary>
        public static readonly List<(AudioClip clip, float volume)> oneShots = new List<(AudioClip, float)>();

        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0;
            // Unity refuses to play a disabled source and warns; here only a clip is needed, and
            // with none nothing plays.
            isPlaying = m_Clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // A null clip is dropped silently here; Unity logs an error for it.
            if (clip && isActiveAndEnabled)
                oneShots.Add((clip, m_Volume * volumeScale));
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!isPlaying)
                return;
            time += deltaTime;
            // This stub has no loop setting, so every clip stops at its end; Unity's AudioSource
            // can loop.
            if (time >= m_Clip.length)
                Stop();
        }

        internal override void OnEngineDisable(bool deactivated) { isPlaying = false; }
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public sealed class AnimationClip : Object
    {
        private readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

        public float length { get; set; }
        public AnimationEvent[] events => clipEvents.ToArray();

        public void AddEvent(AnimationEvent evt)
        {
            clipEvents.Add(evt);
            clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    /// <summary> Plays named clips over frames and sends each clip event to its GameObject. </summary>
    public sealed class Animation : Behaviour, ITicking
    {
        [SerializeField] private AnimationClip m_Clip;
        [SerializeField] private bool m_PlayAutomatically = true;
        [SerializeField] private List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] private List<string> clipNames = new List<string>();

        private AnimationClip playing;
        private float playTime;
        private int playCount;

        public bool playAutomatically
        {
            set { m_PlayAutomatically = value; }
        }

        public bool isPlaying => playing != null;

        public void AddClip(AnimationClip clip, string newName)
        {
            clips.Add(clip);
            clipNames.Add(newName);
            if (m_Clip == null)
                m_Clip = clip;
        }

        /// <summary>
        /// The mode is ignored: only one clip plays at a time here, and each play replaces the
        /// last.
        /// </summary>
        public bool Play(PlayMode mode) { return Begin(m_Clip); }

        public bool Play(string animation)
        {
            int index = clipNames.IndexOf(animation);
            if (index < 0)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            return Begin(clips[index]);
        }

        private bool Begin(AnimationClip target)
        {
            if (target == null || !isActiveAndEnabled)
                return false;
            playing = target;
            playTime = 0f;
            playCount++;
            foreach (var e in target.events.Where(e => e.time <= 0f))
                gameObject.SendMessage(e.functionName);
            return true;
        }

        void ITicking.Tick(float deltaTime)
        {
            if (playing == null)
                return;
            var current = playing;
            int count = playCount;
            float from = playTime;
            playTime += deltaTime;
            foreach (var e in current.events.Where(e => e.time > from && e.time <= playTime))
            {
                gameObject.SendMessage(e.functionName);
                if (count != playCount || destroyed)
                    return;
            }
            if (playTime >= current.length && count == playCount)
                playing = null;
        }

        internal override void OnEngineEnable()
        {
            if (m_PlayAutomatically)
                Begin(m_Clip);
        }

        internal override void OnEngineDisable(bool deactivated) { playing = null; }
    }

    /// <summary> Records the state it was asked to play. </summary>
    public sealed class Animator : Behaviour
    {
        public string currentState { get; private set; }

        /// <summary>
        /// Only the name is kept; nothing animates, and an unknown state gives no warning, unlike
        /// Unity.
        /// </summary>
        public void Play(string stateName)
        {
            currentState = stateName;
        }
    }
}
