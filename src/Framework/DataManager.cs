/*
 * Loads the game's JSON tables through ResourceManager into lookup maps and lists, then answers
 * queries on them from one shared instance. LoadGameDatas is the only entry point. It runs each
 * private loader once, and each loader reads one text asset by name, deserializes it with
 * JsonUtility and groups its rows by a key such as building code, building type, product type or
 * music name. Every getter reads those maps directly, so none may be called before LoadGameDatas.
 * ResourceManager.Init must already have run, because LoadTextAsset uses the text manager that
 * Init creates.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System.Collections.Generic;

namespace Framework
{
    public class DataManager
    {
        /// <summary>
        /// Set on the first read of Instance; the private constructor keeps other code from making
        /// a second copy.
        /// </summary>
        private static DataManager _instance;

        /// <summary>
        /// Building rows keyed by BuildingCode, filled with Add, so a duplicate code in the file
        /// throws ArgumentException during loading.
        /// </summary>
        private Dictionary<string, BuildingData> allBuildingInfos;
        /// <summary>
        /// The same rows grouped by BuildingType in file order; a type with no rows has no key at
        /// all.
        /// </summary>
        private Dictionary<BuildingType, List<BuildingData>> allBuildingTypeDatas;

        /// <summary>
        /// Upgrade rows grouped first by BuildingCode, then by PlaceTime; the position inside each
        /// innermost list is the index that GetFacilityUpgradeData takes.
        /// </summary>
        private Dictionary<string, Dictionary<int, List<FacilityUpgradeData>>> allFacilityUpgradeDatas;
        /// <summary>
        /// The deserialized list itself, kept as loaded with no regrouping.
        /// </summary>
        private List<FarmLevel> farmLevels;

        /// <summary>
        /// Product rows keyed by ProductCode and written with the indexer, so a repeated code keeps
        /// the last row.
        /// </summary>
        private Dictionary<string, ProductData> allProductDatas;

        /// <summary>
        /// Build rows grouped by BuildingCode in file order.
        /// </summary>
        private Dictionary<string, List<FacilityBuildData>> allFacilityBuildDatas;

        /// <summary>
        /// Formula rows grouped by ProductType in file order.
        /// </summary>
        private Dictionary<ProductType, List<FormulaLevelData>> allFormulaLevelDatas;

        /// <summary>
        /// Music box rows keyed by MusicName; a duplicate name throws during loading.
        /// </summary>
        private Dictionary<string, MusicBoxData> allMusicBoxDatas;

        /// <summary>
        /// A fixed-size copy of the mission rows in file order, sized once at load.
        /// </summary>
        private MissionData[] allMissionDatas;


        public static DataManager Instance
        {
            get
            {
                // Created on first access; later reads return the same object, so tables loaded
                // once are seen by every caller.
                if (_instance == null)
                {
                    _instance = new DataManager();
                }

                return _instance;
            }
        }

        private DataManager() { }

        public void LoadGameDatas()
        {
            // Calling this again rebuilds every table from the assets and replaces the previous
            // maps and objects.
            LoadAllDatas_Extension();
        }

        private void LoadAllDatas_Extension()
        {
            // Each loader writes only its own fields and reads none of the others, so the data
            // does not need this order; a loader that throws stops the ones after it.
            LoadAllFacilityBaseData();
            LoadAllFacilityUpgradeData();
            LoadPlayerLevelData();
            LoadAllProductData();
            LoadFacilityBuildData();
            LoadFormulaData();
            LoadSValue();
            LoadMapData();
            LoadMusicBoxData();
            LoadMissionData();
        }

        /// <summary>
        /// The whole SValue asset as one object; null until LoadSValue runs.
        /// </summary>
        public SValue SValue { get; private set; }

        private void LoadSValue()
        {
            TextAsset sValueTextAsset = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("SValue");
            SValue = JsonUtility.FromJson<SValue>(sValueTextAsset.text);
        }

        #region Facility
        /// <summary>
        /// 加载设配基础数据
        /// </summary>
        private void LoadAllFacilityBaseData()
        {
            TextAsset buildingDataFile = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("BuildingData");

            // A null TextAsset from the resource manager makes the .text read throw
            // NullReferenceException; the same holds for every loader here.
            AllBuildingData allBuildingData = JsonUtility.FromJson<AllBuildingData>(buildingDataFile.text);

            allBuildingInfos = new Dictionary<string, BuildingData>(allBuildingData.AllDatas.Count);
            // 4 is only the starting capacity; more building types still fit.
            allBuildingTypeDatas = new Dictionary<BuildingType, List<BuildingData>>(4);

            for (int i = 0; i < allBuildingData.AllDatas.Count; i++)
            {
                BuildingData currentBuildingData = allBuildingData.AllDatas[i];
                allBuildingInfos.Add(currentBuildingData.BuildingCode, currentBuildingData);
                // Appends to the existing group or starts a new one-row list, so each group keeps
                // the rows' file order.
                if (allBuildingTypeDatas.TryGetValue(currentBuildingData.BuildingType, out List<BuildingData> buildingDataList))
                {
                    buildingDataList.Add(currentBuildingData);
                }
                else
                {
                    allBuildingTypeDatas[currentBuildingData.BuildingType] = new List<BuildingData>()
                    {
                        currentBuildingData
                    };
                }
            }
        }

        public List<BuildingData> GetFacilityListByType(BuildingType buildingType)
        {
            // A type absent from the data throws KeyNotFoundException instead of returning an
            // empty list; the returned list is the stored one, so changing it changes the table.
            return allBuildingTypeDatas[buildingType];
        }

        public BuildingData GetBuildingData(string buildingCode)
        {
            // Unknown codes throw KeyNotFoundException.
            return allBuildingInfos[buildingCode];
        }

        public FacilityUpgradeData GetFacilityUpgradeData(string buildingCode, int placeTime, int index)
        {
            // Example: three rows for this code and placeTime give indexes 0 to 2, and index 3
            // returns null. An unknown code or placeTime throws KeyNotFoundException, and a
            // negative index passes this check and makes the list indexer throw.
            if (allFacilityUpgradeDatas[buildingCode][placeTime].Count > index)
            {
                return allFacilityUpgradeDatas[buildingCode][placeTime][index];
            }

            return null;
        }

        public int GetFacilityMaxLevel(string buildingCode, int placeTime)
        {
            // Counts the rows for this code and placeTime; in the example above it returns 3, one
            // past the last valid index.
            return allFacilityUpgradeDatas[buildingCode][placeTime].Count;
        }

        private void LoadAllFacilityUpgradeData()
        {
            TextAsset facilityUpgradeFile = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("FacilityUpgradeData");

            AllFacilityUpgradeData allFacilityUpgradeData = JsonUtility.FromJson<AllFacilityUpgradeData>(facilityUpgradeFile.text);

            allFacilityUpgradeDatas = new Dictionary<string, Dictionary<int, List<FacilityUpgradeData>>>();

            for (int i = 0; i < allFacilityUpgradeData.AllDatas.Count; i++)
            {
                // Looks up the building's inner map first; the else branch creates it together
                // with the first placeTime list.
                if (allFacilityUpgradeDatas.TryGetValue(allFacilityUpgradeData.AllDatas[i].BuildingCode, out Dictionary<int, List<FacilityUpgradeData>> placeTimeToLevelDatasMap))
                {
                    // Both branches append in file order, so row order in the asset decides each
                    // entry's index; repeated rows are appended, not rejected.
                    if (placeTimeToLevelDatasMap.TryGetValue(allFacilityUpgradeData.AllDatas[i].PlaceTime, out List<FacilityUpgradeData> facilityUpgradeDataList))
                    {
                        facilityUpgradeDataList.Add(allFacilityUpgradeData.AllDatas[i]);
                    }
                    else
                    {
                        placeTimeToLevelDatasMap[allFacilityUpgradeData.AllDatas[i].PlaceTime] = new List<FacilityUpgradeData>()
                        {
                            allFacilityUpgradeData.AllDatas[i]
                        };
                    }
                }
                else
                {
                    int placeTime = allFacilityUpgradeData.AllDatas[i].PlaceTime;
                    allFacilityUpgradeDatas[allFacilityUpgradeData.AllDatas[i].BuildingCode] = new Dictionary<int, List<FacilityUpgradeData>>()
                    {
                        {placeTime,new List<FacilityUpgradeData>()
                        {
                            allFacilityUpgradeData.AllDatas[i]
                        }
                     }
                    };
                }

            }
        }

        #endregion

        #region Farm

        public int GetFarmMaxLevel()
        {
            // A count of rows, so valid GetFarmLevel indexes run from 0 to this value minus one.
            return farmLevels.Count;
        }

        public FarmLevel GetFarmLevel(int index)
        {
            // Out-of-range indexes throw ArgumentOutOfRangeException rather than returning null,
            // unlike the facility and mission getters.
            return farmLevels[index];
        }

        /// <summary>
        /// 加载玩家等级数据
        /// </summary>
        private void LoadPlayerLevelData()
        {
            TextAsset farmLevelFile = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("FarmLevel");

            AllFarmLevel allFarmLevel = JsonUtility.FromJson<AllFarmLevel>(farmLevelFile.text);

            // Stores the deserialized list directly, with no grouping or copying.
            farmLevels = allFarmLevel.AllDatas;
        }

        #endregion

        public ProductData GetProductData(string productCode)
        {
            // Unknown codes throw KeyNotFoundException.
            return allProductDatas[productCode];
        }

        private void LoadAllProductData()
        {
            TextAsset productDataFile = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("ProductData");

            AllProductData allProductData = JsonUtility.FromJson<AllProductData>(productDataFile.text);
            allProductDatas = new Dictionary<string, ProductData>(allProductData.AllDatas.Count);

            for (int i = 0; i < allProductData.AllDatas.Count; i++)
            {
                // Indexer assignment: a later row with the same ProductCode overwrites the earlier
                // one instead of throwing.
                allProductDatas[allProductData.AllDatas[i].ProductCode] = allProductData.AllDatas[i];
            }
        }

        public FacilityBuildData GetFacilityBuildData(string buildingCode, int index)
        {
            // Unlike the other facility getters, an unknown code returns null instead of throwing,
            // and so does an index at or past the list's end; a negative index still makes the
            // indexer throw.
            if (allFacilityBuildDatas.TryGetValue(buildingCode, out List<FacilityBuildData> facilityBuildDatas) && facilityBuildDatas.Count > index)
            {
                return allFacilityBuildDatas[buildingCode][index];
            }

            return null;
        }

        private void LoadFacilityBuildData()
        {
            TextAsset buildDataFile = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("FacilityBuildData");

            AllFacilityBuildData allFacilityBuildData = JsonUtility.FromJson<AllFacilityBuildData>(buildDataFile.text);

            // Capacity is sized to the row count, an upper bound on the number of distinct codes.
            allFacilityBuildDatas = new Dictionary<string, List<FacilityBuildData>>(allFacilityBuildData.AllDatas.Count);

            for (int i = 0; i < allFacilityBuildData.AllDatas.Count; i++)
            {
                if(allFacilityBuildDatas.TryGetValue(allFacilityBuildData.AllDatas[i].BuildingCode, out List<FacilityBuildData> facilityBuildDatas))
                {
                    facilityBuildDatas.Add(allFacilityBuildData.AllDatas[i]);
                }
                else
                {
                    // 3 is only the starting list capacity; more rows per code still fit.
                    allFacilityBuildDatas[allFacilityBuildData.AllDatas[i].BuildingCode] = new List<FacilityBuildData>(3)
                    {
                        allFacilityBuildData.AllDatas[i]
                    };
                }

            }

        }

        #region Formula

        public FormulaLevelData GetFormulaLevelData(ProductType productType, int index)
        {
            // An index at or past the count returns null; an unknown product type throws
            // KeyNotFoundException.
            if (allFormulaLevelDatas[productType].Count > index)
            {
                return allFormulaLevelDatas[productType][index];
            }

            return null;
        }

        public int GetFormulaMaxLevel(ProductType productType)
        {
            // One past the last valid index for GetFormulaLevelData.
            return allFormulaLevelDatas[productType].Count;
        }

        private void LoadFormulaData()
        {
            // 5 is only an initial capacity; more product types still fit.
            allFormulaLevelDatas = new Dictionary<ProductType, List<FormulaLevelData>>(5);

            TextAsset dataFile = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("FormulaLevelData");

            AllFormulaLevelData allData = JsonUtility.FromJson<AllFormulaLevelData>(dataFile.text);
            for (int i = 0; i < allData.AllDatas.Count; i++)
            {
                FormulaLevelData data = allData.AllDatas[i];
                if (allFormulaLevelDatas.TryGetValue(data.ProductType, out List<FormulaLevelData> datalist))
                {
                    datalist.Add(data);
                }
                else
                {
                    // Each new list reserves room for 1000 rows up front; larger lists grow as
                    // usual.
                    allFormulaLevelDatas.Add(data.ProductType, new List<FormulaLevelData>(1000) { data });
                }
            }

        }

        #endregion

        #region Map

        public MapData MapData { get; private set; }

        private void LoadMapData()
        {
            TextAsset mapDataFile = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("Map");

            // Replaces the whole MapData object, so its block arrays are the ones from the asset.
            MapData = JsonUtility.FromJson<MapData>(mapDataFile.text);
        }

        /// <summary>
        /// 这个Block是否可以建造
        /// </summary>
        public bool IsBlockBuildable(int blockIndex, int unlockedMaxRegionIndex)
        {
            // A block is buildable only when three things hold: AllBlockStat is true at the index,
            // its region is above 0, and its region is no higher than the unlocked maximum.
            // Example: region 2 with maximum 3 and a true stat gives true, while maximum 1 or
            // region 0 gives false.
            return MapData.AllBlockStat[blockIndex] && MapData.AllBlockRegion[blockIndex] <= unlockedMaxRegionIndex && MapData.AllBlockRegion[blockIndex] > 0;
        }

        /// <summary>
        /// 这个Block是否解锁了
        /// </summary>
        public bool IsBlockUnlocked(int blockIndex, int unlockedMapRetionIndex)
        {
            // Uses the same region test as IsBlockBuildable without the stat flag, so region 0 is
            // never unlocked; region 3 with an unlocked index of 3 counts as unlocked.
            return MapData.AllBlockRegion[blockIndex] > 0 && MapData.AllBlockRegion[blockIndex] <= unlockedMapRetionIndex;
        }

        #endregion

        #region MusicBox

        /// <summary>
        /// Returns the stored dictionary itself, so callers that change it change the table.
        /// </summary>
        public Dictionary<string, MusicBoxData> AllMusicBoxDatas => allMusicBoxDatas;

        public MusicBoxData GetMusicBoxData(string musicName)
        {
            // Unknown names throw KeyNotFoundException.
            return allMusicBoxDatas[musicName];
        }

        private void LoadMusicBoxData()
        {
            TextAsset dataFile = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("MusicBoxData");

            AllMusicBoxData allData = JsonUtility.FromJson<AllMusicBoxData>(dataFile.text);

            allMusicBoxDatas = new Dictionary<string, MusicBoxData>(allData.AllDatas.Count);

            for (int i = 0; i < allData.AllDatas.Count; i++)
            {
                // Add throws ArgumentException on a repeated MusicName, which stops the load.
                allMusicBoxDatas.Add(allData.AllDatas[i].MusicName, allData.AllDatas[i]);
            }
        }

        #endregion

        #region Mission

        /// <summary>
        /// Also the bound for GetMissionData: valid indexes run from 0 to this value minus one.
        /// </summary>
        public int GetMissionMaxAmount() => allMissionDatas.Length;

        public MissionData GetMissionData(int index)
        {
            // Indexes at or past the end return null; a negative index is not checked here and
            // throws IndexOutOfRangeException.
            if (index < allMissionDatas.Length)
                return allMissionDatas[index];
            return null;
        }

        private void LoadMissionData()
        {
            TextAsset dataFile = SingletonDontDestroy<ResourceManager>.Instance.LoadTextAsset("MissionData");

            AllMissionData allData = JsonUtility.FromJson<AllMissionData>(dataFile.text);

            allMissionDatas = new MissionData[allData.AllDatas.Count];

            // Copies row by row in file order; the array length equals the list count, so every
            // row is copied.
            for (int i = 0; i < allMissionDatas.Length; i++)
            {
                allMissionDatas[i] = allData.AllDatas[i];
            }
        }


        #endregion
    }
}
