/*
 * Keeps the registered sources for one audio type and applies volume changes, ad muting and ad
 * resuming to each of them. Subclasses set a new source's starting volume in OnRegistAudio.
 */
using System.Collections.Generic;

namespace Framework
{
    public abstract class SingleAudioTypeManager
    {
        List<AudioBase> allPlayingAudios = new List<AudioBase>();

        public void RegistAudio(AudioBase audioBase)
        {
            // The source is listed before the hook runs. Registering the same source twice lists
            // it twice, and Remove then takes out only one copy.
            allPlayingAudios.Add(audioBase);
            OnRegistAudio(audioBase);
        }

        protected abstract void OnRegistAudio(AudioBase audioBase);

        public void UnregistAudio(AudioBase audioBase)
        {
            allPlayingAudios.Remove(audioBase);
        }

        public void SetAllAudioVolume(float volumeValue)
        {
            for (int i = 0; i < allPlayingAudios.Count; i++)
            {
                allPlayingAudios[i].SetVolume(volumeValue);
            }
        }

        public void MuteAllAudioForAd()
        {
            for (int i = 0; i < allPlayingAudios.Count; i++)
            {
                allPlayingAudios[i].MuteForAd();
            }
        }

        public void ResumeAllAudioAfterAd()
        {
            for (int i = 0; i < allPlayingAudios.Count; i++)
            {
                allPlayingAudios[i].ResumeAfterAd();
            }
        }
    }
}
