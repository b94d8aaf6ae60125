/*
 * Pairs each asset name with its bundle name, and wraps an array of these pairs in a serializable
 * class.
 */
using System;


namespace Framework
{
    [Serializable]
    public struct AssetData
    {
        public string AssetName;
        public string BundleName;

        public AssetData(string assetName, string bundleName)
        {
            AssetName = assetName;
            BundleName = bundleName;
        }
    }

    [Serializable]
    public class AllAssetData
    {
        public AssetData[] AllDatas;
    }
}
