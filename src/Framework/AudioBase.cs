/*
 * Wraps one AudioSource as a reusable player: Use registers it with AudioManager's list for its
 * type, and OnRecycle unregisters it again. Its volume is the configured music or sound level
 * times a per-instance priority. Instances with auto-recycle on return themselves to the factory
 * once the source stops playing.
 */
using UnityEngine;

namespace Framework
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioBase : MonoBehaviour
    {
        AudioSource m_AudioSource;
        public AudioType AudioType;
        /// <summary>
        /// Guards Use and OnRecycle so the instance is registered with AudioManager at most once,
        /// and unregistered only if it was registered.
        /// </summary>
        bool isUsed;
        float volumePriority;
        bool isAutoRecycle;
        float volumeBeforeAd;

        private void Awake()
        {
            m_AudioSource = GetComponent<AudioSource>();
        }

        private void Update()
        {
            // Checked every frame, so a finished non-looping clip is recycled, and so is a stopped
            // or paused source, since isPlaying is false in both cases.
            if (!m_AudioSource.isPlaying && isAutoRecycle)
            {
                //play break
                Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(this);
            }
        }

        public void Use()
        {
            if (!isUsed)
            {
                isUsed = true;
                SingletonDontDestroy<AudioManager>.Instance.RegistAudio(this);
            }
        }

        public void OnRecycle()
        {
            if (isUsed)
            {
                isUsed = false;
                // Pitch is reset because SetPlaySpeed changes it, and a reused instance would
                // otherwise keep the old speed.
                m_AudioSource.pitch = 1;
                SingletonDontDestroy<AudioManager>.Instance.UnregistAudio(this);
            }
        }

        public void SetLoop(bool isLoop)
        {
            m_AudioSource.loop = isLoop;
        }

        public void SetAutoRecycle(bool recycle)
        {
            isAutoRecycle = recycle;
        }

        public void SetPriority(float priority)
        {
            volumePriority = priority;
            // For example, a sound volume of 0.8 and a priority of 0.5 give 0.4.
            m_AudioSource.volume = (AudioType == AudioType.Music ? SettingManager.Instance.CurrentConfig.MusicVolumn : SettingManager.Instance.CurrentConfig.SoundVolumn) * volumePriority;
        }

        public void SetVolume(float value)
        {
            m_AudioSource.volume = value * volumePriority;
        }

        public void Play(AudioClip audioClip)
        {
            m_AudioSource.clip = audioClip;
            m_AudioSource.Play();
        }

        public void Stop()
        {
            m_AudioSource.Stop();
        }

        public void Pause()
        {
            m_AudioSource.Pause();
        }

        public void Resume()
        {
            m_AudioSource.Play();
        }

        public float GetPlayProgress()
        {
            if (m_AudioSource.isPlaying)
            {
                // Gives the fraction played, so 30 s into a 120 s clip gives 0.25; a paused or
                // stopped source reports 0.
                return m_AudioSource.time / m_AudioSource.clip.length;
            }
            else
            {
                return 0;
            }
        }

        public void SetPlaySpeed(float speed)
        {
            m_AudioSource.pitch = speed;
        }

        public void MuteForAd()
        {
            // Calling this twice without ResumeAfterAd saves 0 the second time, and the earlier
            // volume is lost.
            volumeBeforeAd = m_AudioSource.volume;
            m_AudioSource.volume = 0;
        }

        public void ResumeAfterAd()
        {
            m_AudioSource.volume = volumeBeforeAd;
        }
    }
}
