// Stand-in for Unity's UnityEngine.AudioSource: makes no sound; keeps its settings, and while playing its time
// runs in real (unscaled) seconds times pitch until the clip ends (or wraps when looping).
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioMixerGroup outputAudioMixerGroup;
        public bool playOnAwake = true;
        public bool loop;
        public float pitch = 1f;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;

        AudioClip m_Clip;
        float m_Volume = 1f;

        [NonSerialized] bool playing;
        [NonSerialized] float position;

        // Giving a source another clip stops it, as in Unity.
        public AudioClip clip {
            get => m_Clip;
            set {
                if (value != m_Clip) {
                    playing = false;
                    position = 0f;
                }
                m_Clip = value;
            }
        }

        public float volume {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public bool isPlaying => playing;

        public float time {
            get => position;
            set => position = m_Clip != null ? Mathf.Clamp(value, 0f, m_Clip.length) : 0f;
        }

        // Starts from the time set while stopped (0 by default); restarts from 0 if already playing.
        // Does nothing without a clip or on a disabled source.
        public void Play()
        {
            if (m_Clip == null || !isActiveAndEnabled)
                return;
            if (playing)
                position = 0f;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        void OnEnable()
        {
            if (playOnAwake && m_Clip != null) {
                position = 0f;
                playing = true;
            }
        }

        void OnDisable()
        {
            Stop();
        }

        internal override void EngineUpdate()
        {
            if (!playing || !enabled)
                return;
            if (m_Clip == null) {
                Stop();
                return;
            }
            float realDelta = Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : 0f;
            position += realDelta * pitch;
            if (position >= m_Clip.length || position < 0f) {
                if (loop && m_Clip.length > 0f)
                    position -= MathF.Floor(position / m_Clip.length) * m_Clip.length;
                else
                    Stop();
            }
        }
    }
}
