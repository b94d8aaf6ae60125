/*
 * Takes a snapshot of the game's player, map, production, construction and truck state that can be
 * serialized. It reads the framework's models and copies their collections into list-based save
 * classes, and it turns each dictionary into a list of key/value objects. Save.Get gathers every
 * section in one call, so every model it reads must already be set up. MapSave is the runtime map:
 * a flat grid of buildable flags indexed x + y * Width, and a dictionary of placed buildings keyed
 * by the same index of each building's reference block. Its add, remove and move methods keep the
 * flags and the dictionary in step.
 */
using System;
using System.Collections.Generic;
using Framework;
using Framework.Core;
using UnityEngine;

namespace Data
{
    //存档
    [Serializable]
    public class Save
    {
        /// <summary>
        /// Each field is filled by the matching section's static Get at save time; a Save made with
        /// new has them all null.
        /// </summary>
        public TruckDataSave TruckDataSave;
        public ProductionDataSave ProductionDataSave;
        public PlayerDataSave PlayerDataSave;
        public MapDataSave MapDataSave;
        public BuildDataSave BuildDataSave;
        public MusicBoxDataSave MusicBoxDataSave;
        public DayNightDataSave DayNightDataSave;
        public OfflineIncomeDataSave OfflineIncomeDataSave;
        public MissionDataSave MissionDataSave;
        
        /// <summary>
        /// Reads every model at the moment of the call, so the result reflects the state at that
        /// instant and each section's model must already exist.
        /// </summary>
        public static Save Get()
        {
            return new Save()
            {
                TruckDataSave = TruckDataSave.Get(),
                ProductionDataSave = ProductionDataSave.Get(),
                PlayerDataSave = PlayerDataSave.Get(),
                MapDataSave = MapDataSave.Get(),
                BuildDataSave = Data.BuildDataSave.Get(),
                MusicBoxDataSave = global::MusicBoxDataSave.Get(),
                DayNightDataSave = global::DayNightDataSave.Get(),
                OfflineIncomeDataSave = global::OfflineIncomeDataSave.Get(),
                MissionDataSave = global::MissionDataSave.Get()
            };
        }
    }

    //玩家数据
    [Serializable]
    public class PlayerDataSave
    {
        #region 玩家数据

        public int Level;

        /// <summary>
        /// Kept as the text form of the model's coin value produced by ToString, not as a number.
        /// </summary>
        public string Coin;

        public int Crystal;

        #endregion

        #region 创建数据
        
        public List<string> AllCreatableBuildings;   
        
        public List<BuildingPlaceSaveData> AllBuildingInInventory;
        
        /// <summary>
        /// Dictionaries of the model are stored as lists of KeyValuePair_Str_Int, one entry per
        /// key, as are the two lists below of the same type.
        /// </summary>
        public List<KeyValuePair_Str_Int> AllProductInStoreHouse;
        
        public List<FacilityProductDataSave> AllFacilityProducts;
        
        public List<FormulaUnlcokDataSave> AllUnlockedFormulas;
        
        public List<KeyValuePair_Str_Int> FacilityConstructionQuantity;
        
        public List<KeyValuePair_Str_Int> FormulaLevelData;
        
        /// <summary>
        /// One entry per building type with its list of building codes, copied from
        /// AllNewBuildingContain.
        /// </summary>
        public List<KeyValuePair_BuildType_StrList> NewBuildings;

        #endregion

        #region 赋值数据

        /// <summary>
        /// Builds the player section by copying every collection of PlayerModel into new lists, so
        /// later changes to the model do not reach the snapshot. Entries that are objects are
        /// cloned or rebuilt rather than shared.
        /// </summary>
        public static PlayerDataSave Get()
        {
            PlayerDataSave playerDataSave = new PlayerDataSave();
            var playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
            playerDataSave.Level = playerModel.CurrentLevel;
            playerDataSave.Coin = playerModel.Coin.ToString();
            playerDataSave.Crystal = playerModel.Crystal;
            
            playerDataSave.AllCreatableBuildings = new List<string>(playerModel.AllCreatableBuildings);
            
            // Each list is created with the source's Count as capacity, which only avoids regrowth
            // while filling.
            playerDataSave.AllBuildingInInventory = new List<BuildingPlaceSaveData>(playerModel.AllBuildingInInventory.Count);
            foreach (var buildingData in playerModel.AllBuildingInInventory)
            {
                // Clone gives the snapshot its own BuildingPlaceSaveData, so later level or
                // product changes to an inventory entry are not written into it.
                playerDataSave.AllBuildingInInventory.Add(buildingData.Clone());
            }

            playerDataSave.AllProductInStoreHouse = new List<KeyValuePair_Str_Int>(playerModel.AllProductInStoreHouse.Count);
            foreach (var kv in playerModel.AllProductInStoreHouse)
            {
                playerDataSave.AllProductInStoreHouse.Add(new KeyValuePair_Str_Int(kv.Key, kv.Value));
            }
            
            playerDataSave.AllFacilityProducts = new List<FacilityProductDataSave>(playerModel.AllProductSaveDatas.Count);
            foreach (var productData in playerModel.AllProductSaveDatas)
            {
                // The player model's product entries are keyed by an int, which is saved as
                // RefPosIndex.
                playerDataSave.AllFacilityProducts.Add(new FacilityProductDataSave(productData.Key, productData.Value));
            }

            playerDataSave.AllUnlockedFormulas = new List<FormulaUnlcokDataSave>(playerModel.AllUnlockedProductFormulas.Count);
            foreach (var kv in playerModel.AllUnlockedProductFormulas)
            {
                // The inner list of unlocked product codes is copied as well, since
                // FormulaUnlcokDataSave keeps whatever list it is given.
                playerDataSave.AllUnlockedFormulas.Add(new FormulaUnlcokDataSave(kv.Key, new List<string>(kv.Value)));
            }
            
            playerDataSave.FacilityConstructionQuantity = new List<KeyValuePair_Str_Int>(playerModel.FacilityConstructQuantity.Count);
            foreach (var kv in playerModel.FacilityConstructQuantity)
            {
                playerDataSave.FacilityConstructionQuantity.Add(new KeyValuePair_Str_Int(kv.Key, kv.Value));
            }
            
            playerDataSave.FormulaLevelData = new List<KeyValuePair_Str_Int>(playerModel.AllFormulaLevelDatas.Count);
            foreach (var kv in playerModel.AllFormulaLevelDatas)
            {
                // The formula key is not a string, so it is saved by its ToString form.
                playerDataSave.FormulaLevelData.Add(new KeyValuePair_Str_Int(kv.Key.ToString(), kv.Value));
            }

            playerDataSave.NewBuildings = new List<KeyValuePair_BuildType_StrList>(playerModel.AllNewBuildingContain.Count);
            foreach (var kv in playerModel.AllNewBuildingContain)
            {
                // Each building code list is copied for the same reason as the formula lists.
                playerDataSave.NewBuildings.Add(new KeyValuePair_BuildType_StrList(kv.Key, new List<string>(kv.Value)));
            }
            
            return playerDataSave;
        }

        #endregion
    }

    //地图数据
    [Serializable]
    public class MapDataSave
    {
        public int Width, Height;
        public bool[] AllBlockStatus;    
        
        public int UnlockMaxRegionIndex;
        
        public List<BuildingInMapDataSave> AllPlacedBuildings;   
        
        /// <summary>
        /// Copies the environment model's MapSave: the block array element by element, and each
        /// placed building as a BuildingInMapDataSave holding its dictionary key and a clone of its
        /// data.
        /// </summary>
        public static MapDataSave Get()
        {
            var mapSave = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).MapSave;
            MapDataSave mapDataSave = new MapDataSave();
            mapDataSave.Width = mapSave.Width;
            mapDataSave.Height = mapSave.Height;
            mapDataSave.AllBlockStatus = new bool[mapSave.AllBlockStatus.Length];
            // Array.Copy makes a separate array, so building or removing after the snapshot does
            // not alter its block flags.
            Array.Copy(mapSave.AllBlockStatus, mapDataSave.AllBlockStatus, mapSave.AllBlockStatus.Length);
            mapDataSave.UnlockMaxRegionIndex = mapSave.UnlockMaxRegionIndex;
            mapDataSave.AllPlacedBuildings = new List<BuildingInMapDataSave>(mapSave.AllPlacedBuildings.Count);
            foreach (var kv in mapSave.AllPlacedBuildings)
            {
                // kv.Key is the reference block index x + y * Width; CreateMapSaveBySave uses it
                // again as the dictionary key when rebuilding the map.
                mapDataSave.AllPlacedBuildings.Add(new BuildingInMapDataSave(kv.Key, kv.Value.Clone()));
            }
            return mapDataSave;
        }
    }
    
    //工厂数据
    [Serializable] 
    public class ProductionDataSave
    {
        public List<SingleProductionDataSave> AllDataSaves;
        
        /// <summary>
        /// Saves one SingleProductionDataSave per entry of the production model's dictionary.
        /// </summary>
        public static ProductionDataSave Get()
        {
            var productionData = new ProductionDataSave();
            var productionModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<ProductionModel>(ModelFlag.Production);
            var allDatas = productionModel.AllProductionTmpDataDictionary;
            productionData.AllDataSaves = new List<SingleProductionDataSave>(allDatas.Count);
            var envModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
            foreach (var kv in allDatas)
            {
                // The dictionary key is turned into the building's grid reference position through
                // the environment model, so each record is located by position rather than by the
                // key itself.
                var refPos = envModel.GetBuildingRefPos(kv.Key);
                productionData.AllDataSaves.Add(new SingleProductionDataSave(refPos, kv.Value));
            }
            return productionData;
        }
    }
    //建筑数据存储类
    [Serializable]
    public class BuildDataSave
    {
        public List<BuildSaveData> AllBuildDatas;

        public static BuildDataSave Get()
        {
            // The list is new, but its entries are the same BuildSaveData objects the build model
            // holds, not clones, so progress made on them later also shows in this snapshot.
            var buildModel = CALRENOFrame.Instance.Model.GetModel<Model.BuildModel>(ModelFlag.Build);
            return new BuildDataSave
            {
                AllBuildDatas = new List<BuildSaveData>(buildModel.AllUnderConstructionBuilding)
            };
        }
    }
    
    //卡车数据
    [Serializable]
    public class TruckDataSave
    {
        public List<string> AllProductsInTruck;

        public static TruckDataSave Get()
        {
            var dataSave = new TruckDataSave();
            var truckModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<TruckModel>(ModelFlag.Truck);
            // A plain copy of the product codes held by the truck.
            dataSave.AllProductsInTruck = new List<string>(truckModel.AllProductsInTruck);
            return dataSave;
        }
    }

    #region 零层单独类

    /// <summary>
    /// Flags and placed buildings both use the index x + y * Width. A building is keyed by its
    /// reference block, the smallest x and y of its footprint, and covers PlaceData[0] by
    /// PlaceData[1] blocks toward larger x and y.
    /// </summary>
    public class MapSave
    {
        public const string MapDataFileName = "Map.json";
        public const string MapDataAssetName = "Map";
        
        public int Width, Height;
        /// <summary>
        /// True means the block is free to build on; placing a building sets its footprint to
        /// false, and removal sets it back to true only where the region allows.
        /// </summary>
        public bool[] AllBlockStatus;    
        
        /// <summary>
        /// Regions with an index up to this value count as unlocked.
        /// </summary>
        public int UnlockMaxRegionIndex;
        
        public Dictionary<int, BuildingPlaceSaveData> AllPlacedBuildings;   

        /// <summary>
        /// A fixed 32 x 32 map, fully open, with three sample buildings; DataManager must know the
        /// codes F001, F206 and F201 for the footprints to be closed.
        /// </summary>
        public static MapSave CreateDefaultMapSaveForTest()
        {
            MapSave mapSave = new MapSave();
            mapSave.UnlockMaxRegionIndex = 1;
            mapSave.Width = mapSave.Height = 32;
            //所有格子都可以交互
            mapSave.AllBlockStatus = new bool[mapSave.Width * mapSave.Height];
            for (int i = 0; i < mapSave.AllBlockStatus.Length; i++)
            {
                mapSave.AllBlockStatus[i] = true;
            }
            mapSave.AllPlacedBuildings = new Dictionary<int, BuildingPlaceSaveData>();
            //放置一个测试建筑
            mapSave.AllPlacedBuildings.Add(72, new BuildingPlaceSaveData("F001", 1, "I001", 1));
            // The key is turned back into a block with Width and Height both 32: 72 % 32 = 8 and
            // 72 / 32 = 2 give (8, 2). Likewise 80 gives (16, 2) and 84 gives (20, 2).
            mapSave.AddBuildingOccupiedBlock(new Vector2Int(72 % mapSave.Width, 72 / mapSave.Height), DataManager.Instance.GetBuildingData("F001"));
            mapSave.AllPlacedBuildings.Add(80, new BuildingPlaceSaveData("F206", 1, string.Empty, 1));
            mapSave.AddBuildingOccupiedBlock(new Vector2Int(80 % mapSave.Width, 80 / mapSave.Height), DataManager.Instance.GetBuildingData("F206"));
            mapSave.AllPlacedBuildings.Add(84, new BuildingPlaceSaveData("F201", 1, string.Empty, 1));
            mapSave.AddBuildingOccupiedBlock(new Vector2Int(84 % mapSave.Width, 84 / mapSave.Height), DataManager.Instance.GetBuildingData("F201"));
            return mapSave;
        }
        
        //默认初始地图（零层表地图）
        public static MapSave CreateDefaultMapSave()
        {
            MapSave mapSave = new MapSave();
            MapData mapData = DataManager.Instance.MapData;
            // Only region 1 starts unlocked.
            mapSave.UnlockMaxRegionIndex = 1;
            mapSave.Width = mapData.Width;
            mapSave.Height = mapData.Height;
            //所有格子都可以交互
            mapSave.AllBlockStatus = new bool[mapSave.Width * mapSave.Height];
            // AllBlockStat from the map table is copied first; the target was sized Width *
            // Height, so the table array must not be longer.
            Array.Copy(mapData.AllBlockStat, mapSave.AllBlockStatus, mapData.AllBlockStat.Length);
            for (int i = 0; i < mapData.AllBlockRegion.Length; i++)
            {
                // A block stays buildable only when its region is exactly UnlockMaxRegionIndex,
                // which is 1 here. Blocks of any other region value, lower or higher, are closed
                // even if the table marked them open.
                if (mapData.AllBlockRegion[i] != mapSave.UnlockMaxRegionIndex)
                {
                    mapSave.AllBlockStatus[i] = false;
                }
            }
            mapSave.AllPlacedBuildings = new Dictionary<int, BuildingPlaceSaveData>();
            //放置在第一个区域的所有初始建筑，默认为最基础形态
            var allBuildings = mapData.AllRegions[0].AllRegionBuildings;
            for (int i = 0; i < allBuildings.Count; i++)
            {
                var building = DataManager.Instance.GetBuildingData(allBuildings[i].BuildingCode);
                // Each initial building gets level 1, the product from the building table, and
                // PlaceTime 1.
                BuildingPlaceSaveData saveData = new BuildingPlaceSaveData(allBuildings[i].BuildingCode, 1, building.ProductCode, 1);
                // For example, reference (3, 5) on a 32-wide map gives 3 + 5 * 32 = 163.
                int refPosIndex = allBuildings[i].RefPosX + allBuildings[i].RefPosY * mapSave.Width;
                // Dictionary.Add throws if two initial buildings share a reference block.
                mapSave.AllPlacedBuildings.Add(refPosIndex, saveData);
                // Closes the footprint after the region pass above, so occupied blocks end up
                // false.
                mapSave.AddBuildingOccupiedBlock(new Vector2Int(allBuildings[i].RefPosX, allBuildings[i].RefPosY), building);
            }
            return mapSave;
        }

        /// <summary>
        /// Rebuilds the runtime map from a loaded Save. The block array and each
        /// BuildingPlaceSaveData are taken by reference, not copied, so this MapSave and the Save
        /// share them afterwards.
        /// </summary>
        public static MapSave CreateMapSaveBySave(Save save)
        {
            MapSave mapSave = new MapSave();
            var mapDataSave = save.MapDataSave;
            mapSave.Width = mapDataSave.Width;
            mapSave.Height = mapDataSave.Height;
            mapSave.AllBlockStatus = mapDataSave.AllBlockStatus;
            mapSave.UnlockMaxRegionIndex = mapDataSave.UnlockMaxRegionIndex;
            mapSave.AllPlacedBuildings = new Dictionary<int, BuildingPlaceSaveData>();
            for (int i = 0; i < mapDataSave.AllPlacedBuildings.Count; i++)
            {
                // A repeated RefPosIndex in the save makes Add throw.
                mapSave.AllPlacedBuildings.Add(mapDataSave.AllPlacedBuildings[i].RefPosIndex, mapDataSave.AllPlacedBuildings[i].BuildingPlaceSaveData);
            }
            return mapSave;
        }
        
        //获取某个建筑放置合适的参考坐标（参考坐标为该建筑的最左下角）
        public bool TryGetBuildingPlacedInitRefPos(int[] placeData, out Vector2Int refPos)
        {
            // Breadth-first search from the block under the camera's middle point, so the first
            // fit found is one of those with the fewest grid steps from it.
            HashSet<Vector2Int> checkPositions = new HashSet<Vector2Int>();
            Queue<Vector2Int> queue = new Queue<Vector2Int>();
            Vector2Int current = EnvironmentManager.CalculateBuildingPlaceRef(CameraController.Instance.GetCameraMiddleHorizontalPoint);
            queue.Enqueue(current);
            // Positions are marked when queued, not when dequeued, so each block enters the queue
            // at most once and the search covers at most Width * Height blocks.
            checkPositions.Add(current);
            while (queue.Count > 0)
            {
                current = queue.Dequeue();
            
                // Each candidate is tested as the reference block of the whole footprint, against
                // both the grid bounds and the flags in AllBlockStatus.
                if (IsBuildingSatisfiedPlaceRule(current, placeData))
                {
                    refPos = current;
                    return true;
                }
            
                // Neighbours are queued left, right, y - 1, then y + 1, which decides between
                // equally near fits; the bounds checks keep the search inside the grid.
                if (current.x > 0)
                {
                    Vector2Int left = new Vector2Int(current.x - 1, current.y);
                    if (!checkPositions.Contains(left))
                    {
                        queue.Enqueue(left);
                        checkPositions.Add(left);
                    }
                }
                if (current.x < Width - 1)
                {
                    Vector2Int right = new Vector2Int(current.x + 1, current.y);
                    if (!checkPositions.Contains(right))
                    {
                        queue.Enqueue(right);
                        checkPositions.Add(right);
                    }
                }
                if (current.y > 0)
                {
                    Vector2Int up = new Vector2Int(current.x, current.y - 1);
                    if (!checkPositions.Contains(up))
                    {
                        queue.Enqueue(up);
                        checkPositions.Add(up);
                    }
                }
                if (current.y < Height - 1)
                {
                    Vector2Int down = new Vector2Int(current.x, current.y + 1);
                    if (!checkPositions.Contains(down))
                    {
                        queue.Enqueue(down);
                        checkPositions.Add(down);
                    }
                }
            }
            // No block on the grid fits the footprint; refPos is set to zero only because an out
            // parameter must be assigned.
            refPos = Vector2Int.zero;
            return false;
        }

        public bool IsRegionUnlocked(int regionIndex)
        {
            // With UnlockMaxRegionIndex 2, regions 0, 1 and 2 are unlocked and 3 is not.
            return UnlockMaxRegionIndex >= regionIndex;
        }

        public bool IsBlockUnlocked(int blockIndex)
        {
            return DataManager.Instance.IsBlockUnlocked(blockIndex, UnlockMaxRegionIndex);
        }

        public bool IsBlockBuildable(int blockIndex)
        {
            // There is no range check: an index outside 0 to Width * Height - 1 throws.
            return AllBlockStatus[blockIndex];
        }

        /// <summary>
        /// PlaceData[0] is the footprint width and PlaceData[1] its height, both from refPos toward
        /// larger x and y. A footprint reaching past the grid does not fit.
        /// </summary>
        public bool IsBuildingSatisfiedPlaceRule(Vector2Int refPos, int[] placeData)
        {
            // Bounds are checked first so the loop below never indexes outside the grid. On a
            // 32-wide map, refPos.x 30 with PlaceData[0] 3 gives 33 > 32 and fails.
            if (refPos.x < 0 || refPos.y < 0 || refPos.x + placeData[0] > Width || refPos.y + placeData[1] > Height)
                return false;
            for (int i = 0; i < placeData[0]; i++)
            {
                int lineCoord = refPos.x + i;
                for (int k = 0; k < placeData[1]; k++)
                {
                    // This is block (refPos.x + i, refPos.y + k); any closed block in the
                    // footprint rejects the spot.
                    int blockIndex = lineCoord + (refPos.y + k) * Width;
                    if (!AllBlockStatus[blockIndex])
                        return false;
                }
            }
            return true;
        }

        public string GetBuildingCodeByRefPos(Vector2Int refPos)
        {
            // Only reference blocks are keys; a block elsewhere in a footprint, or an empty one,
            // throws KeyNotFoundException.
            int key = refPos.x + refPos.y * Width;
            return AllPlacedBuildings[key].BuildingCode;
        }

        //获取所有放置的建筑的数量，key为建筑ID
        public Dictionary<string, int> GetAllBuildingAmount()
        {
            // Counts placed copies per building code; codes with no placed copy are absent from
            // the result rather than 0.
            Dictionary<string, int> allBuildingAmount = new Dictionary<string, int>(AllPlacedBuildings.Count);
            foreach (var kv in AllPlacedBuildings)
            {
                if (allBuildingAmount.ContainsKey(kv.Value.BuildingCode))
                {
                    allBuildingAmount[kv.Value.BuildingCode]++;
                }
                else
                {
                    allBuildingAmount[kv.Value.BuildingCode] = 1;
                }
            }
            return allBuildingAmount;
        }

        public int GetBuildingRefPosIndex(BuildingPlaceSaveData saveData)
        {
            // Compares with ==, which for this class is reference identity, so a clone of a placed
            // entry is not found; -1 means no match.
            foreach (var kv in AllPlacedBuildings)
            {
                if (kv.Value == saveData)
                    return kv.Key;
            }
            return -1;
        }

        public List<BuildingPlaceSaveData> GetTargetBuildingDatasByCode(string buildingCode)
        {
            // Capacity 3 is only a starting size; every placed building with the code is returned,
            // in dictionary enumeration order.
            List<BuildingPlaceSaveData> targetDatas = new List<BuildingPlaceSaveData>(3);
            foreach (var kv in AllPlacedBuildings)
            {
                if (kv.Value.BuildingCode == buildingCode)
                {
                    targetDatas.Add(kv.Value);
                }
            }
            return targetDatas;
        }
        
        public BuildingPlaceSaveData GetTargetBuildDataByProduct(string productCode)
        {
            // Returns the first match in dictionary enumeration order, or null. When several
            // buildings have the product, which one comes back is not fixed.
            foreach (var kv in AllPlacedBuildings)
            {
                if (kv.Value.ProductCode == productCode)
                {
                    return kv.Value;
                }
            }
            return null;
        }

        public BuildingPlaceSaveData GetTargetBuildingData(int refPosIndex)
        {
            // Throws KeyNotFoundException when no building has this reference index.
            return AllPlacedBuildings[refPosIndex];
        }
        
        public BuildingPlaceSaveData GetTargetBuildingData(string buildingCode, int placeTime)
        {
            foreach (var kv in AllPlacedBuildings)
            {
                // BuildingCode and PlaceTime together pick out one copy; null if none matches.
                if (kv.Value.BuildingCode == buildingCode && kv.Value.PlaceTime == placeTime)
                {
                    return kv.Value;
                }
            }
            return null;
        }

        public int GetSameBuildingAmount(string buildingCode)
        {
            // Counts only buildings on the map, not those in the inventory or under construction.
            int amount = 0;
            foreach (var kv in AllPlacedBuildings)
            {
                if (kv.Value.BuildingCode == buildingCode)
                    amount++;
            }
            return amount;
        }
        
        public int GetSpecificFacilityProductBuildingAmount(string productCode)
        {
            int amount = 0;
            foreach (var kv in AllPlacedBuildings)
            {
                // Buildings created with an empty product code are counted when productCode is the
                // empty string.
                if (kv.Value.ProductCode == productCode)
                    amount++;
            }
            return amount;
        }
        
        /// <summary>
        /// New copies get the PlaceTime their construction was started with (BuildSaveData.PlaceTime:
        /// one more than the copies placed, in the inventory and under construction at that time).
        /// </summary>
        public BuildingPlaceSaveData AddNewBuilding(Vector2Int refPos, BuildingData buildingData, int placeTime)
        {
            // Neither this call nor Add checks the placement rule, so the spot must pass
            // IsBuildingSatisfiedPlaceRule first.
            AddBuildingOccupiedBlock(refPos, buildingData);
            // New buildings start at level 1.
            BuildingPlaceSaveData buildingPlaceSaveData= new BuildingPlaceSaveData(buildingData.BuildingCode, 1, buildingData.ProductCode, placeTime);
            AllPlacedBuildings.Add(refPos.x + refPos.y * Width, buildingPlaceSaveData);
            return buildingPlaceSaveData;
        }
        
        /// <summary>
        /// Places an existing entry again, keeping its level, product and PlaceTime; like
        /// AddNewBuilding it does not check the placement rule.
        /// </summary>
        public void AddBuildingFromInventory(Vector2Int refPos, BuildingPlaceSaveData buildingPlaceSaveData, BuildingData facilityBase)
        {
            AddBuildingOccupiedBlock(refPos, facilityBase);
            AllPlacedBuildings.Add(refPos.x + refPos.y * Width, buildingPlaceSaveData);
        }
        
        public BuildingPlaceSaveData RemoveBuilding(Vector2Int refPos, BuildingData facilityBase)
        {
            // Blocks are reopened before the entry is looked up and removed; the caller gets the
            // removed data back.
            RemoveBuildingOccupiedBlock(refPos, facilityBase);
            int key = refPos.x + refPos.y * Width;
            BuildingPlaceSaveData removeData = AllPlacedBuildings[key];
            AllPlacedBuildings.Remove(key);
            return removeData;
        }
        
        /// <summary>
        /// The footprint must lie inside the grid: there is no bounds check, and an x past the
        /// right edge lands on blocks of the next row.
        /// </summary>
        public void AddBuildingOccupiedBlock(Vector2Int refPos, BuildingData buildingData)
        {
            for (int i = 0; i < buildingData.PlaceData[0]; i++)
            {
                int lineIndex = refPos.x + i;
                for (int k = 0; k < buildingData.PlaceData[1]; k++)
                {
                    int blockIndex = lineIndex + (refPos.y + k) * Width;
                    AllBlockStatus[blockIndex] = false;
                }
            }
        }
        
        public void RemoveBuildingOccupiedBlock(Vector2Int refPos, BuildingData buildingData)
        {
            for (int i = 0; i < buildingData.PlaceData[0]; i++)
            {
                int lineIndex = refPos.x + i;
                for (int k = 0; k < buildingData.PlaceData[1]; k++)
                {
                    int blockIndex = lineIndex + (refPos.y + k) * Width;
                    // A freed block reopens only if DataManager still counts it buildable for the
                    // unlocked regions, so blocks of locked regions stay closed.
                    if (DataManager.Instance.IsBlockBuildable(blockIndex, UnlockMaxRegionIndex))
                    {
                        AllBlockStatus[blockIndex] = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Moves only the dictionary entry. The flags of the old and new footprints are not touched
        /// here, so they must be updated with the occupied-block methods around this call.
        /// </summary>
        public void ChangeBuildingLayout(Vector2Int prePos, Vector2Int currentPos)
        {
            int keyPre = prePos.x + prePos.y * Width;
            int keyNext = currentPos.x + currentPos.y * Width;
            var saveData = AllPlacedBuildings[keyPre];
            AllPlacedBuildings.Remove(keyPre);
            // The indexer overwrites any entry already at the new key instead of throwing;
            // removing first keeps a move onto the same position intact.
            AllPlacedBuildings[keyNext] = saveData;
        }
    }
    
    /// <summary>
    /// Holds a product's real stock and a separate displayed count that can differ from it.
    /// </summary>
    [Serializable]
    public class ProductSaveData
    {
        public string ProductCode;
        public int Amount;//实际库存数量
        public int ShowToPlayerAmount;//显示着玩家的仓库家具库存数量（与实际库存有偏差）

        public ProductSaveData(string productCode, int amount)
        {
            ProductCode = productCode;
            Amount = amount;
            ShowToPlayerAmount = amount;
        }

        /// <summary>
        /// The displayed count always changes; the real Amount changes only when changeInside is
        /// true.
        /// </summary>
        public void IncreaseAmount(int value, bool changeInside)
        {
            ShowToPlayerAmount += value;
            if(changeInside)
                Amount += value;
        }

        public void ReduceAmount(int value, bool changeInside)
        {
            ShowToPlayerAmount -= value;
            if(changeInside)
                Amount -= value;
        }
        
        /// <summary>
        /// Takes stock from the real Amount only. From 10 and 10, ReserveItem(3) leaves Amount 7
        /// and ShowToPlayerAmount 10, until ReduceAmount(3, false) brings the display to 7.
        /// </summary>
        public void ReserveItem(int value)
        {
            Amount -= value;
        }
    }

    //建造物存档类
    [Serializable]
    public class BuildSaveData
    {
        public string BuildingCode;
        /// <summary>
        /// TotalBuildTime and PassBuildTime are in the units of the deltaTime passed to UpdateTime.
        /// </summary>
        public int TotalBuildTime;
        public float PassBuildTime;
        public int BuildRefPosIndex;
        public int PlaceTime;

        public BuildSaveData(string buildingCode, int totalBuildTime, float passBuildTime, int buildRefPosIndex, int placeTime)
        {
            BuildingCode = buildingCode;
            TotalBuildTime = totalBuildTime;
            PassBuildTime = passBuildTime;
            BuildRefPosIndex = buildRefPosIndex;
            PlaceTime = placeTime;
        }
        
        public void UpdateTime(float deltaTime)
        {
            PassBuildTime += deltaTime;
        }

        public bool IsComplete()
        {
            // Compares the float elapsed time with the int total: a total of 60 is complete at
            // 60.0 but not at 59.9.
            return PassBuildTime >= TotalBuildTime;
        }

        public BuildSaveData Clone()
        {
            // A full copy, so progress on the clone does not change the original.
            return new BuildSaveData(BuildingCode, TotalBuildTime, PassBuildTime, BuildRefPosIndex, PlaceTime);
        }
    }

    /// <summary>
    /// One placed or stored building; PlaceTime together with BuildingCode tells apart copies of
    /// the same building, as GetTargetBuildingData(string, int) relies on.
    /// </summary>
    [Serializable]
    public class BuildingPlaceSaveData
    {
        public string BuildingCode;
        public int BuildingLevel;
        public string ProductCode;
        public int PlaceTime;
        
        public BuildingPlaceSaveData(string buildingCode, int buildingLevel, string productCode, int placeTime)
        {
            BuildingCode = buildingCode;
            BuildingLevel = buildingLevel;
            ProductCode = productCode;
            PlaceTime = placeTime;
        }

        public BuildingPlaceSaveData Clone()
        {
            // The copy is a new object, so MapSave lookups that compare by reference will not
            // match it to the original.
            return new BuildingPlaceSaveData(BuildingCode, BuildingLevel, ProductCode, PlaceTime);
        }
    }

    [Serializable]
    public class BuildingInMapDataSave
    {
        /// <summary>
        /// The MapSave dictionary key, x + y * Width of the reference block.
        /// </summary>
        public int RefPosIndex;
        public BuildingPlaceSaveData BuildingPlaceSaveData;

        public BuildingInMapDataSave(int refPosIndex, BuildingPlaceSaveData buildingPlaceSaveData)
        {
            RefPosIndex = refPosIndex;
            BuildingPlaceSaveData = buildingPlaceSaveData;
        }
    }
    
    [Serializable]
    public class FacilityProductDataSave
    {
        public int RefPosIndex;
        public string ProductCode;
        public int Amount;

        /// <summary>
        /// Only the real Amount is stored, so ShowToPlayerAmount is not part of the save.
        /// </summary>
        public FacilityProductDataSave(int refPosIndex, ProductSaveData productSaveData)
        {
            RefPosIndex = refPosIndex;
            ProductCode = productSaveData.ProductCode;
            Amount = productSaveData.Amount;
        }
    }
    
    [Serializable]
    public class FormulaUnlcokDataSave
    {
        public ProductType ProductType;
        public List<string> UnlockedProduct;

        public FormulaUnlcokDataSave(ProductType productType, List<string> unlockedProduct)
        {
            ProductType = productType;
            // Keeps the given list itself, not a copy.
            UnlockedProduct = unlockedProduct;
        }
    }
    
    [Serializable]
    public class KeyValuePair_BuildType_StrList
    {
        public BuildingType BuildingType;
        public List<string> AllBuildings;

        public KeyValuePair_BuildType_StrList(BuildingType buildingType, List<string> buildings)
        {
            BuildingType = buildingType;
            // Keeps the given list itself, so a caller whose source keeps changing must pass a
            // copy.
            AllBuildings = buildings;
        }
    }
    
    /// <summary>
    /// One dictionary entry with a string key and an int value, written as a serializable class.
    /// </summary>
    [Serializable]
    public class KeyValuePair_Str_Int
    {
        public string Key;
        public int Value;

        public KeyValuePair_Str_Int(string key, int value)
        {
            Key = key;
            Value = value;
        }
    }

    //工厂制作数据存档类
    [Serializable]
    public class SingleProductionDataSave
    {
        public int RefPosX;
        public int RefPosY;
        
        public string BuildingCode;
        public List<KeyValuePair_Str_Int> MatsContain;

        /// <summary>
        /// Stores the building's grid position as two ints and copies its material counts, so later
        /// changes to ContainMats do not reach the save.
        /// </summary>
        public SingleProductionDataSave(Vector2Int refPos, ProductionTmpData tmpData)
        {
            RefPosX = refPos.x;
            RefPosY = refPos.y;
            BuildingCode = tmpData.BuildingPlaceSave.BuildingCode;
            MatsContain = new List<KeyValuePair_Str_Int>(tmpData.ContainMats.Count);
            foreach (var kv in tmpData.ContainMats)
            {
                MatsContain.Add(new KeyValuePair_Str_Int(kv.Key, kv.Value));
            }
        }
    }

    #endregion
}
