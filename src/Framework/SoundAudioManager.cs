/*
 * On registration, scales a sound source to the configured sound volume through
 * AudioBase.SetVolume.
 */
namespace Framework
{
    public class SoundAudioManager : SingleAudioTypeManager
    {
        protected override void OnRegistAudio(AudioBase audioBase)
        {
            audioBase.SetVolume(SettingManager.Instance.CurrentConfig.SoundVolumn);
        }
    }
}
