/*
 * Holds one serializable key/value pair of localized text; SetValue replaces only the value and
 * keeps the key.
 */
namespace Framework
{
    /// <summary>
    /// 国际化单项数据
    /// </summary>
    [System.Serializable]
    public class LocalizationItem
    {
        public string key;
        public string value;

        public void SetValue(string tmpValue)
        {
            value = tmpValue;
        }
    }
}
