/*
 * Maps each Language to one string, in a dictionary sized for five languages.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    [Serializable]
    public class LocalizationImageFormat
    {
        public Dictionary<Language, string> LocalizationImgCaches = new Dictionary<Language, string>(5);
    }
}
