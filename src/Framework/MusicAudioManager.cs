/*
 * On registration, scales a music source to the configured music volume through
 * AudioBase.SetVolume.
 */
namespace Framework
{
    public class MusicAudioManager : SingleAudioTypeManager
    {
        protected override void OnRegistAudio(AudioBase audioBase)
        {
            audioBase.SetVolume(SettingManager.Instance.CurrentConfig.MusicVolumn);
        }
    }
}
