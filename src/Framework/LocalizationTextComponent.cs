/*
 * A UI Text whose string is rebuilt from a LocalizationTextFormatCache by OnLocalization. The
 * setters below change only the cache and do not refresh the text, so callers must call
 * OnLocalization afterward to see the change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Framework
{
    public class LocalizationTextComponent : Text, ILocalizationComponent
    {
        [SerializeField]
        private LocalizationTextFormatCache textFormatCache = new LocalizationTextFormatCache(null);

        protected override void OnEnable()
        {
            // Refreshes only in play mode and only when the cache has entries, so an empty cache
            // keeps the text set in the Inspector; this runs before base.OnEnable, so the new
            // string is in place when Text enables.
            if (Application.isPlaying && textFormatCache != null && textFormatCache.Count > 0)
            {
                OnLocalization();
            }

            base.OnEnable();
        }

        public void SetTextFormat(LocalizationTextFormatCache formatCache)
        {
            // Replaces the cache object itself; after a null is passed, the list overloads below
            // throw until a cache is set again, and OnLocalization shows an empty string.
            textFormatCache = formatCache;
        }

        public void SetTextFormat(params LocalizationTextData[] textData)
        {
            // Replaces the whole format array with the given entries, in order.
            textFormatCache.SetFormatArray(new List<LocalizationTextData>(textData));
        }

        public void SetTextFormat(List<LocalizationTextData> formatList)
        {
            textFormatCache.SetFormatArray(formatList);
        }

        public void ChangeTextFormat(int index, string value)
        {
            textFormatCache.ChangeTextFormat(index, value);
        }

        public void ChangeTextIsHide(int index, bool isHide)
        {
            textFormatCache.ChangeTextIsHide(index, isHide);
        }

        public void RegistComponent()
        {
            LocalizationManager.Instance.RegistLocalizationComponent(this);
        }

        public void UnregistComponent()
        {
            LocalizationManager.Instance.UnregistLocalizationComponent(this);
        }

        public void OnLocalization()
        {
            text = textFormatCache == null ? string.Empty : textFormatCache.ToString();
        }
    }
}
