using System;
using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// 颜色表
    /// </summary>
    [Serializable]
    public class ColorPaletteItem
    {
        /// <summary>
        /// 索引
        /// </summary>
        public string name;
        /// <summary>
        /// 颜色值
        /// </summary>
        public string color;
    }
    
    /// <summary>
    /// 本地化数据
    /// </summary>
    [Serializable]
    public class LocalizationData
    {
        /// <summary>
        /// 文本转换字典
        /// </summary>
        public List<LocalizationItem> items = new List<LocalizationItem>();
        /// <summary>
        /// 颜色表
        /// </summary>
        public List<ColorPaletteItem> colorPalette = new List<ColorPaletteItem>();
    }
}
