/*
 * Plays music and sounds through pooled AudioBase instances, and forwards volume and ad mute calls
 * to one manager per audio type. Init replaces the type map that RegistAudio and UnregistAudio
 * read. Music is tracked by clip name so it can be stopped or queried, while plain sounds are
 * untracked and recycle themselves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    public class AudioManager : SingletonDontDestroy<AudioManager>
    {
        Dictionary<AudioType, SingleAudioTypeManager> allAudioTypeAudioManagers = new Dictionary<AudioType, SingleAudioTypeManager>();
        /// <summary>
        /// Keys are clip names, and each name maps to at most one looping source.
        /// </summary>
        Dictionary<string, AudioBase> allPlayingMusic = new Dictionary<string, AudioBase>(3);

        public void Init()
        {
            allAudioTypeAudioManagers = new Dictionary<AudioType, SingleAudioTypeManager>(2)
            {
                { AudioType.Music, new MusicAudioManager() },
                { AudioType.Sound, new SoundAudioManager() }
            };
        }

        //(请确保传进来的AudioBase是激活的)
        public void RegistAudio(AudioBase audioBase)
        {
            if (allAudioTypeAudioManagers.TryGetValue(audioBase.AudioType, out SingleAudioTypeManager manager))
            {
                manager.RegistAudio(audioBase);
            }
        }

        public void UnregistAudio(AudioBase audioBase)
        {
            // Unlike RegistAudio, this indexes directly, so a type that is not in the map, for
            // example before Init, throws KeyNotFoundException.
            allAudioTypeAudioManagers[audioBase.AudioType].UnregistAudio(audioBase);
        }

        public void SetAudioVolume(AudioType audioType, float volumeValue)
        {
            if (allAudioTypeAudioManagers.TryGetValue(audioType, out SingleAudioTypeManager manager))
            {
                manager.SetAllAudioVolume(volumeValue);
            }
        }

        public void PlayMusic(string musicClipName)
        {
            // A name already playing is stopped and recycled first, so it starts again on one tracked source.
            StopMusic(musicClipName);
            AudioBase audioBase = Singleton<FactoryManager>.Instance.AudioFactory.GetInstance(transform, AudioType.Music);
            audioBase.SetLoop(true);
            audioBase.SetAutoRecycle(false);
            AudioClip audioClip = SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset(musicClipName, true);
            // Priority 1 plays the source at the configured music volume, unscaled.
            audioBase.SetPriority(1f);
            audioBase.Play(audioClip);
            // Add cannot collide here because the StopMusic call above removed any entry with this
            // name.
            allPlayingMusic.Add(musicClipName, audioBase);
        }

        public float GetMusicPlayProgress(string musicName)
        {
            if (allPlayingMusic.TryGetValue(musicName, out AudioBase audioBase))
            {
                return audioBase.GetPlayProgress();
            }

            // An unknown or stopped name reports 0, the same as a paused source does.
            return 0;
        }

        public void StopMusic(string musicClipName)
        {
            if (allPlayingMusic.TryGetValue(musicClipName, out AudioBase audioBase))
            {
                audioBase.Stop();
                Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(audioBase);
                allPlayingMusic.Remove(musicClipName);
            }
        }

        public void PlaySound(string soundClip)
        {
            AudioBase audioBase = Singleton<FactoryManager>.Instance.AudioFactory.GetInstance(transform, AudioType.Sound);
            audioBase.SetLoop(false);
            // Auto-recycle lets AudioBase.Update return the source to the factory once the clip
            // ends, so no caller keeps a handle.
            audioBase.SetAutoRecycle(true);
            AudioClip audioClip = SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset(soundClip, true);
            audioBase.SetPriority(1f);
            audioBase.Play(audioClip);
        }

        //可手动回收
        public AudioBase GetSoundAudio()
        {
            // Auto-recycle is off, and loop, clip and priority are not set here, so the caller
            // configures, plays and recycles this source.
            AudioBase audioBase = Singleton<FactoryManager>.Instance.AudioFactory.GetInstance(transform, AudioType.Sound);
            audioBase.SetAutoRecycle(false);
            return audioBase;
        }

        public void MuteAllAudioForAd()
        {
            // Mutes every registered source of both types; ResumeAllAudioAfterAd restores the
            // volumes saved here, so the two calls are meant to be paired.
            foreach (var item in allAudioTypeAudioManagers)
            {
                item.Value.MuteAllAudioForAd();
            }
        }

        public void ResumeAllAudioAfterAd()
        {
            foreach (var item in allAudioTypeAudioManagers)
            {
                item.Value.ResumeAllAudioAfterAd();
            }
        }
    }
}
