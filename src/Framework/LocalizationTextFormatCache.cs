/*
 * Builds display text from an ordered list of pieces. Each piece is either literal text or a
 * localization key looked up when the text is produced. Because the lookup happens in ToString,
 * calling it again after a language change gives the new language's text without rebuilding the
 * list. A piece can be hidden so it contributes nothing, and LocalizationTextFormatData pieces
 * also run string.Format with their stored arguments.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Framework
{
    [Serializable]
    public class LocalizationTextData
    {
        public string TargetStr;
        /// <summary>
        /// 标识TargetStr是否是国际化Key
        /// </summary>
        public bool IsLocalizationKey;

        public bool IsHideStr;

        public LocalizationTextData(string targetStr, bool isLocalizationKey = false)
        {
            TargetStr = targetStr;
            IsLocalizationKey = isLocalizationKey;
            // New pieces start visible.
            IsHideStr = false;
        }

        public override string ToString()
        {
            if (IsHideStr)
            {
                return string.Empty;
            }

            // Keys go through GetLocalization, so they get palette color replacement, or the "Not
            // found" suffix when the key is missing.
            return IsLocalizationKey ? LocalizationManager.Instance.GetLocalization(TargetStr) : TargetStr;
        }
    }

    /// <summary>
    /// 本地化文本格式化缓存
    /// </summary>
    [Serializable]
    public class LocalizationTextFormatCache
    {
        [SerializeField] private List<LocalizationTextData> formatList;

        /// <summary>
        /// A null list counts as zero pieces.
        /// </summary>
        public int Count => formatList?.Count ?? 0;

        public LocalizationTextData this[int index]
        {
            get => formatList[index];
            set => formatList[index] = value;
        }


        public LocalizationTextFormatCache(List<LocalizationTextData> formatList)
        {
            // The caller's list object itself is kept, so later edits through either reference
            // change the same list.
            SetFormatArray(formatList);
        }

        public LocalizationTextFormatCache(int size)
        {
            formatList = new List<LocalizationTextData>(size);
        }

        /// <summary>
        /// 如果从Ui框架传进来不仅这样做
        /// </summary>
        /// <param name="formatList"></param>
        public void SetFormatArray(List<LocalizationTextData> formatList)
        {
            this.formatList = formatList;
        }

        public void ChangeTextFormat(int index, string value)
        {
            formatList[index].TargetStr = value;
        }

        /// <summary>
        /// 这样做文本就不显示
        /// </summary>
        /// <param name="index"></param>
        /// <param name="isHide"></param>
        public void ChangeTextIsHide(int index, bool isHide)
        {
            formatList[index].IsHideStr = isHide;
        }

        public void AppendFormat(LocalizationTextData textData)
        {
            // Only this overload creates a missing list. The index-based overload and the change
            // and remove methods expect the list to exist already.
            if (formatList == null)
            {
                formatList = new List<LocalizationTextData>(5);
            }

            formatList.Add(textData);
        }

        public void AppendFormat(LocalizationTextData textData, int index)
        {
            formatList.Insert(index, textData);
        }

        public void RemoveFormat(int index)
        {
            formatList.RemoveAt(index);
        }


        public override string ToString()
        {
            if (formatList != null && formatList.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < formatList.Count; i++)
                {
                    // Append(object) calls each piece's virtual ToString, so format pieces are
                    // formatted and hidden pieces add an empty string. For example, the literal
                    // "HP " followed by a format piece "{0}/{1}" with args 3 and 10 gives "HP
                    // 3/10".
                    sb.Append(formatList[i]);
                }

                return sb.ToString();
            }

            return string.Empty;
        }
    }

    [Serializable]
    public class LocalizationTextFormatData : LocalizationTextData
    {
        public object[] args;

        public LocalizationTextFormatData(string targetStr, bool isLocalizationKey, params object[] args) 
            : base(targetStr, isLocalizationKey)
        {
            // The params array is kept as given and read on every ToString, so changing its
            // elements changes later output.
            this.args = args;
        }

        /// <summary>
        /// Hidden entries give an empty string, as in the base. Throws FormatException if the text has
        /// more placeholders than args.
        /// </summary>
        public override string ToString()
        {
            if (IsHideStr)
            {
                return string.Empty;
            }

            return string.Format(IsLocalizationKey ? LocalizationManager.Instance.GetLocalization(TargetStr) 
                : TargetStr, args);
        }
    }
}
