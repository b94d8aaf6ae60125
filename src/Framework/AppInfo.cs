/*
 * Holds a serializable version string and package name, and decides which of two versions is
 * newer.
 */
using System;

namespace Framework
{
    //AppInfo命名不可改变
    [Serializable]
    public class AppInfo
    {
        public string Version = "0.0.1";
        public string PackageName = "DefaultPackage";

        /// <summary>
        /// Compares major, then minor, then patch as integers, so "0.10.0" beats "0.9.5" because 10
        /// &gt; 9, where a string compare would not. Identical strings return false early, and each
        /// version needs three numeric parts or the indexing or int.Parse throws.
        /// </summary>
        public static bool IsNewerThan(AppInfo info1, AppInfo info2)
        {
            if (info1.Version == info2.Version)
            {
                return false;
            }

            string[] versions1 = info1.Version.Split('.');
            string[] versions2 = info2.Version.Split('.');

            int version1 = int.Parse(versions1[0]);
            int version2 = int.Parse(versions2[0]);
            if (version1 != version2)
            {
                return version1 > version2;
            }

            version1 = int.Parse(versions1[1]);
            version2 = int.Parse(versions2[1]);
            if (version1 != version2)
            {
                return version1 > version2;
            }

            version1 = int.Parse(versions1[2]);
            version2 = int.Parse(versions2[2]);
            return version1 > version2;
        }
    }
}
