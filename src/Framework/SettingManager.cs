/*
 * Holds the player's sound, music and language settings and persists them as JSON in Setting.json
 * under Application.persistentDataPath. Init loads the file, or creates defaults and writes them
 * at once when it is missing. Init must run before any setter, since CurrentConfig is null until
 * then. The setters change the config and apply the value immediately but do not save, so
 * SaveSettingConfig has to be called to keep changes.
 */
using System.IO;
using UnityEngine;

namespace Framework
{
    [System.Serializable]
    public class SettingConfig
    {
        public float SoundVolumn;
        public float MusicVolumn;
        public Language Language;

        /// <summary>
        /// Defaults are music 1 and sound 0.5, with a language picked from the system language:
        /// simplified and traditional Chinese map directly and everything else falls back to
        /// English.
        /// </summary>
        public SettingConfig()
        {
            MusicVolumn = 1f;
            SoundVolumn = 0.5f;
            switch (Application.systemLanguage)
            {
                case SystemLanguage.ChineseSimplified:
                    Language = Language.SimplifiedChinese;
                    break;
                case SystemLanguage.ChineseTraditional:
                    Language = Language.TraditionalChinese;
                    break;
                default:
                    Language = Language.English;
                    break;
            }
        }
    }

    public class SettingManager
    {
        private static SettingManager _instance;

        public static SettingManager Instance
        {
            get
            {
                // Created lazily on first access; the constructor is private, so this is the only
                // instance.
                if (_instance == null)
                {
                    _instance = new SettingManager();
                }

                return _instance;
            }
        }

        private SettingManager()
        {
        }

        public SettingConfig CurrentConfig { get; private set; }
        private const string SettingSaveName = "Setting.json";
        private static string SettingSavePath => Application.persistentDataPath;

        public void Init()
        {
            var settingSave = Path.Combine(SettingSavePath, SettingSaveName);
            if (File.Exists(settingSave))
            {
                CurrentConfig = JsonUtility.FromJson<SettingConfig>(File.ReadAllText(settingSave));
            }
            else
            {
                CurrentConfig = new SettingConfig();
                // Writing right away means the next Init finds a file instead of rebuilding
                // defaults.
                SaveSettingConfig();
            }
        }

        public void SetSoundVolumn(float volumn)
        {
            CurrentConfig.SoundVolumn = volumn;
            AudioManager.Instance.SetAudioVolume(AudioType.Sound, volumn);
        }

        public void SetMusicVolumn(float volumn)
        {
            CurrentConfig.MusicVolumn = volumn;
            AudioManager.Instance.SetAudioVolume(AudioType.Music, volumn);
        }
        
        public void SetLanguage(Language language)
        {
            CurrentConfig.Language = language;
            LocalizationManager.Instance.OnLanguageChanged();
        }

        public void SaveSettingConfig()
        {
            File.WriteAllText(Path.Combine(SettingSavePath, SettingSaveName),
                JsonUtility.ToJson(CurrentConfig));
        }
    }
}
