/*
 * Keeps the text and color tables for the current language in a lazily created singleton and hands
 * out localized strings. Init, and later OnLanguageChanged, load the language's JSON text asset
 * through ResourceManager and rebuild both dictionaries. GetLocalization looks up a key and then
 * substitutes palette colors. Components register themselves so that a language change
 * re-localizes each of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    public class LocalizationManager
    {
        private static LocalizationManager _instance;

        public static LocalizationManager Instance
        {
            get
            {
                // The instance is created on first access. Init must still be called before
                // GetLocalization, whose dictionaries are null until then.
                if (_instance == null)
                {
                    _instance = new LocalizationManager();
                }

                return _instance;
            }
        }

        private List<ILocalizationComponent> allRegistedLocalizationComponents =
            new List<ILocalizationComponent>();

        /// <summary>
        /// 本地化文本键值对
        /// </summary>
        private Dictionary<string, string> allLocalizationPairs;
        /// <summary>
        /// 颜色表
        /// </summary>
        private Dictionary<string, string> allColorPaletteItems;
        /// <summary>
        /// 获取各种语言的配置文件名
        /// </summary>
        public readonly static Dictionary<Language, string> AllLocalizationFileNames
            = new Dictionary<Language, string>
            {
                { Language.SimplifiedChinese, "CN" },
                { Language.English, "EN" },
            };

        private LocalizationManager()
        {
        }

        public void Init()
        {
            LoadLocalizationData();
        }

        /// <summary>
        /// 加载配置文件，构造文本KeyValue表
        /// </summary>
        private void LoadLocalizationData()
        {
            // The current language must have an entry in AllLocalizationFileNames, or this lookup
            // throws. The mapped short name is the name of the text asset that gets loaded.
            LocalizationData allLocalizationData = JsonUtility.FromJson<LocalizationData>(
                SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset(
                    AllLocalizationFileNames[SettingManager.Instance.CurrentConfig.Language], false).text);

            // The extra 30 here and 5 below only add spare capacity.
            allLocalizationPairs = new Dictionary<string, string>(allLocalizationData.items.Count + 30);
            for (int i = 0; i < allLocalizationData.items.Count; i++)
            {
                // Indexer assignment is used, so a key repeated in the JSON keeps its last value
                // instead of throwing.
                allLocalizationPairs[allLocalizationData.items[i].key] = allLocalizationData.items[i].value;
            }

            allColorPaletteItems = new Dictionary<string, string>(allLocalizationData.colorPalette.Count + 5);
            for (int i = 0; i < allLocalizationData.colorPalette.Count; i++)
            {
                allColorPaletteItems[allLocalizationData.colorPalette[i].name] = allLocalizationData.colorPalette[i].color;
            }
        }

        public string GetLocalization(string key)
        {
            if (allLocalizationPairs.TryGetValue(key, out string findTextValue))
            {
                return ReplaceColorStr(findTextValue);
            }

            // A missing key returns the key with a suffix, so "title" gives "title Not found" and
            // the gap shows on screen.
            return key + " Not found";
        }
        #region 颜色表管理
        /// <summary>
        /// 对内容中的文本颜色参数进行替换
        /// </summary>
        /// <param name="localText"></param>
        /// <returns></returns>
        private string ReplaceColorStr(string localText)
        {
            if (allColorPaletteItems.Count > 0)
            {
                foreach (var colorPair in allColorPaletteItems)
                {
                    // Each palette name found in the text is replaced by its color value. For
                    // example, a palette entry {warn} with color #FF0000 turns "a {warn} b" into
                    // "a #FF0000 b". Replacements run in dictionary order, so when one name
                    // contains another, the result depends on which runs first.
                    localText = localText.Replace(colorPair.Key, colorPair.Value);
                }
            }
            return localText;
        }
        #endregion

        #region 国际化监听器管理
        /// <summary>
        /// Reloads the tables for the current language, then refreshes the registered components.
        /// </summary>
        public void OnLanguageChanged()
        {
            // The reload must finish first so that OnLocalization reads the new language's
            // strings.
            LoadLocalizationData();
            RelocalizeAllCompoenents();
        }
        public void RegistLocalizationComponent(ILocalizationComponent component)
        {
            // There is no duplicate check. A component added twice is re-localized twice, and each
            // Remove call takes out one occurrence.
            allRegistedLocalizationComponents.Add(component);
        }
        public void UnregistLocalizationComponent(ILocalizationComponent component)
        {
            allRegistedLocalizationComponents.Remove(component);
        }

        /// <summary>
        /// 对所有注册的国际化组件重新进行国际化操作
        /// </summary>
        private void RelocalizeAllCompoenents()
        {
            //遍历进行国际化刷新
            for (int i = 0; i < allRegistedLocalizationComponents.Count; i++)
            {
                allRegistedLocalizationComponents[i].OnLocalization();
            }
        }
        #endregion
    }
}
