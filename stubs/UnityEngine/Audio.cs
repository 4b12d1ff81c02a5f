// Stand-in for Unity's UnityEngine.AudioSource (no sound: tracks what plays and for how long, in unscaled time).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;

        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private bool paused;
        [System.NonSerialized] private float position;
        [System.NonSerialized] private readonly List<AudioClip> oneShots = new List<AudioClip>();
        [System.NonSerialized] private readonly List<float> oneShotTimes = new List<float>();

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

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool isPlaying
        {
            get { return playing || oneShots.Count > 0; }
        }

        // Host hook for the screen print: the clips started with PlayOneShot that are still sounding.
        public AudioClip[] oneShotClips
        {
            get { return oneShots.ToArray(); }
        }

        // As in Unity, Play after Pause resumes where the clip was paused.
        public void Play()
        {
            if (!paused)
            {
                position = 0f;
            }
            paused = false;
            playing = m_Clip != null;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
            oneShots.Clear();
            oneShotTimes.Clear();
        }

        public void Pause()
        {
            if (playing)
            {
                paused = true;
                playing = false;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                oneShots.Add(clip);
                oneShotTimes.Add(0f);
            }
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        /// <summary>
        /// Playback advances only in this per-frame Update, by the fixed frame length of unscaled
        /// time, so a clip or one-shot ends on the first frame at or past its length and does not
        /// advance at all before Start has run; in Unity sound plays on its own, independent of
        /// frame updates.
        /// </summary>
        private void Update()
        {
            float dt = Time.unscaledDeltaTime;
            if (playing)
            {
                float length = m_Clip != null ? m_Clip.length : 0f;
                position += dt;
                if (position >= length)
                {
                    if (m_Loop)
                    {
                        position = length > 0f ? position % length : 0f;
                    }
                    else
                    {
                        playing = false;
                        position = 0f;
                    }
                }
            }
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShotTimes[i] += dt;
                if (oneShots[i] == null || oneShotTimes[i] >= oneShots[i].length)
                {
                    oneShots.RemoveAt(i);
                    oneShotTimes.RemoveAt(i);
                }
            }
        }
    }
}
