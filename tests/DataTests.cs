/*
 * Loads the game's own tables the way the game does, then checks DataManager's lookups, the map's
 * block rules, placement at the map edge and localised text. Load starts from a new temporary
 * folder and builds the managers in order. The DebuggerManager with its DebuggerConfig comes
 * before ResourceManager.Init, since ResourceManager runs in the Debugger's mode, and
 * LoadGameDatas comes last.
 */
using System.IO;
using Framework;
using Framework.Debugger;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's tables, loaded as GameEntry loads them: ResourceManager in the Debugger's mode, then DataManager.
    /// </summary>
    public class DataTests
    {
        private static DataManager Load()
        {
            Engine.Reset(Directory.CreateTempSubdirectory("data").FullName);
            new GameObject("DebuggerManager").AddComponent<DebuggerManager>().Debugger = Resources.Load<Debugger>("DebuggerConfig");
            SingletonDontDestroy<ResourceManager>.Instance.Init();
            SettingManager.Instance.Init();
            LocalizationManager.Instance.Init();
            DataManager.Instance.LoadGameDatas();
            return DataManager.Instance;
        }

        [Fact]
        public void TablesLoadAndAnswerTheGamesLookups()
        {
            var data = Load();

            // F201 at 1 tops out at level 3. Its upgrade data has indices 0 to 2, index 3 gives
            // null, and para grows from index 0 to index 2.
            Assert.Equal(3, data.GetFacilityMaxLevel("F201", 1));
            Assert.True(data.GetFacilityUpgradeData("F201", 1, 2).para > data.GetFacilityUpgradeData("F201", 1, 0).para);
            Assert.Null(data.GetFacilityUpgradeData("F201", 1, 3));
            var bread = data.GetProductData("I006");
            Assert.Equal(ProductType.Bread, bread.ProductType);
            Assert.All(bread.Materials, code => Assert.NotNull(data.GetProductData(code)));
            Assert.Equal(BuildingType.FunctionalFacility, data.GetBuildingData("F206").BuildingType);
            Assert.True(data.GetFarmMaxLevel() > 1);
            Assert.Equal("金币", data.GetMissionData(0).RewardType);
        }

        [Fact]
        public void MapTellsBuildableAndUnlockedBlocks()
        {
            var data = Load();
            var map = data.MapData;
            // IndexOf gives the first block in region 1 and in region 2, or -1 if there is none.
            // Block 0 is taken as the border, which is not buildable.
            int inRegionOne = System.Array.IndexOf(map.AllBlockRegion, 1);
            int inRegionTwo = System.Array.IndexOf(map.AllBlockRegion, 2);
            int border = 0;

            Assert.True(data.IsBlockUnlocked(inRegionOne, 1));
            Assert.True(data.IsBlockBuildable(inRegionOne, 1));
            Assert.False(data.IsBlockBuildable(border, 1));
            Assert.False(data.IsBlockUnlocked(inRegionTwo, 1));
            Assert.True(data.IsBlockUnlocked(inRegionTwo, 2));
        }

        /// <summary>
        /// On a map with no closed border (as the map editor can make), a footprint past the right or top edge does
        /// not fit: it neither wraps into the next row nor runs past the cells.
        /// </summary>
        [Fact]
        public void FootprintPastTheMapEdgeDoesNotFit()
        {
            // On a 2 × 2 map, a width of 2 from (1, 0) would need column 2, and a height of 2 from
            // (0, 1) would need row 2; both are outside. The full 2 × 2 footprint from (0, 0)
            // fits.
            var map = new Data.MapSave { Width = 2, Height = 2, AllBlockStatus = new[] { true, true, true, true } };

            Assert.False(map.IsBuildingSatisfiedPlaceRule(new Vector2Int(1, 0), new[] { 2, 1 }));
            Assert.False(map.IsBuildingSatisfiedPlaceRule(new Vector2Int(0, 1), new[] { 1, 2 }));
            Assert.True(map.IsBuildingSatisfiedPlaceRule(Vector2Int.zero, new[] { 2, 2 }));
        }
    
        [Fact]
        public void LocalisedTextFollowsTheLanguageSetting()
        {
            Load();
            var texts = LocalizationManager.Instance;

            // The same key reads in English by default and in Simplified Chinese after
            // SetLanguage. An unknown key comes back as the key followed by " Not found".
            Assert.Equal("Not enough coins", texts.GetLocalization("COINNOTENOUGH"));
            SettingManager.Instance.SetLanguage(Language.SimplifiedChinese);
            Assert.Equal("金币不足", texts.GetLocalization("COINNOTENOUGH"));
            Assert.Equal("NOKEY Not found", texts.GetLocalization("NOKEY"));
        }
    }
}
