using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Networking;
using System.Security.Cryptography;

namespace Framework
{
    /// <summary>
    /// Serializable so JsonUtility can read these records as elements of MD5List.
    /// </summary>
    [Serializable]
    public class MD5Base
    {
        public string Name;
        public string MD5Code;
        public float Size;
        public bool IsCompressed;
        public string CompressedName;
        public float CompressedSize;
    }

    [Serializable]
    public class MD5List
    {
        /// <summary>
        /// Initialized so a new MD5List starts with an empty list rather than null.
        /// </summary>
        public List<MD5Base> AllMD5Datas = new List<MD5Base>();
    }

    [Serializable]
    public class ResourceInfo
    {
        public string ResourceName;
        public string MD5Code;
        public string ResourcePath;
        public ResourceInfo(string resourceName, string md5Code, string resourcePath)
        {
            ResourceName = resourceName;
            MD5Code = md5Code;
            ResourcePath = resourcePath;
        }
    }
}
