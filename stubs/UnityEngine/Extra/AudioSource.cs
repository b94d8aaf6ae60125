// Stand-in for UnityEngine's AudioSource (the Unity engine is not available here); see README.
// Nothing is heard: a played clip runs for clip.length / pitch seconds (unscaled time, like Unity's audio clock),
// over and over when `loop`; `time` is the position in the clip.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_audioClip;

        [SerializeField]
        private float m_Volume = 1f;

        [SerializeField]
        private float m_Pitch = 1f;

        [SerializeField]
        private bool m_Loop;

        bool playing;
        bool paused;

        public AudioClip clip
        {
            get { return m_audioClip; }
            set { m_audioClip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float time { get; private set; }

        public bool isPlaying { get { return playing && !paused; } }

        // On a paused source Play resumes (as Unity's does); otherwise it starts the clip from the beginning.
        public void Play()
        {
            if (clip == null)
                return;
            if (!paused)
                time = 0f;
            playing = true;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            time = 0f;
        }

        public void Pause()
        {
            if (playing)
                paused = true;
        }

        private void Update()
        {
            if (!isPlaying)
                return;
            if (clip == null)
            {
                Stop();
                return;
            }
            time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
            if (time < clip.length)
                return;
            if (loop && clip.length > 0f)
                time %= clip.length;
            else
                Stop();
        }
    }
}
