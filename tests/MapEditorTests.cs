/*
 * Drives the map editor scene with text commands (click, tap, select, type, drag, tree) through
 * MapEditorScene.Execute. It then reads the Map.json the editor saves, or the live MapEditor
 * singleton. Cell turns a map cell into a screen point with the current main camera, so it needs a
 * started scene. Most tests start the editor on their own temporary folder; one then starts the
 * game on the same folder to check that the game reads the saved map.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class MapEditorTests
    {
        /// <summary>
        /// "X Y": the screen point over the middle of a map cell (cells are 2.56 units wide on the ground).
        /// </summary>
        private static string Cell(int x, int y)
        {
            // Gives the cell's centre in world units: (3, 4) becomes (8.96, 0, 11.52). The
            // invariant culture keeps '.' as the decimal point whatever the machine's culture is.
            var point = Camera.main.WorldToScreenPoint(new Vector3((x + 0.5f) * 2.56f, 0f, (y + 0.5f) * 2.56f));
            return point.x.ToString(CultureInfo.InvariantCulture) + " " + point.y.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The editor on a new data folder whose decoration list holds one tree, 树_1.
        /// </summary>
        private static Session StartWithATree(out string dir)
        {
            dir = Directory.CreateTempSubdirectory("mapeditor").FullName;
            Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/Sprites/Decoration"));
            // An empty file is enough here for 树_1 to be offered in the decoration list.
            File.WriteAllBytes(Path.Combine(dir, "Assets/Resources/Sprites/Decoration/树_1.png"), new byte[0]);
            return MapEditorScene.Start(dir);
        }

        [Fact]
        public void EditsAreSavedToMapJson()
        {
            var session = StartWithATree(out string dir);
            const string region1 = "MapEditorUI/MapRegionPanel/Mask/Content/Region1Info/";
            // In order: block (3, 4) is set to state 1, the region brush is set to 2 and dragged
            // from (5, 5) to (8, 5), an F002 at x 10 is added to region 1, a tree is placed on
            // cell (10, 10), and the map is saved.
            foreach (string line in new[]
            {
                "click MapEditorUI/EditMapBlock", "tap " + Cell(3, 4), "select MapEditorUI/MapBlockAttrPanel/Dropdown 1",
                "click MapEditorUI/EditRegionBlock", "select MapEditorUI/MapRegionBlockPanel/RegionDropdown 2",
                "drag " + Cell(5, 5) + " " + Cell(8, 5),
                "click MapEditorUI/EditRegion", "type " + region1 + "AddNewBuilding/BuildingCodeInput F002",
                "click " + region1 + "AddNewBuilding", "type " + region1 + "InitBuildingList(Clone)/SingleBuildingInfo/XInput 10",
                "click MapEditorUI/EditDecorator", "click MapEditorUI/MapDecorationPanel/OpenCloseBtn",
                "click MapEditorUI/MapDecorationPanel/DecoPanel/Mask/Content/树_1", "tap " + Cell(10, 10),
                "click MapEditorUI/SaveDataBtn",
            })
            {
                MapEditorScene.Execute(session, line);
            }

            var map = JsonUtility.FromJson<MapData>(File.ReadAllText(Path.Combine(dir, "Assets/Resources/TextAsset/Map.json")));
            // A new map is 32 wide and its cells are indexed y × 32 + x, so (3, 4) is 131, the
            // map's only false state.
            Assert.Equal(32, map.Width);
            Assert.False(map.AllBlockStat[4 * 32 + 3]);
            Assert.Equal(1, System.Array.FindAll(map.AllBlockStat, stat => !stat).Length);
            // Both ends of the drag are painted: columns 5 to 8 of row 5 hold region 2, while
            // columns 4 and 9 keep 0.
            for (int x = 4; x <= 9; x++)
            {
                Assert.Equal(x >= 5 && x <= 8 ? 2 : 0, map.AllBlockRegion[5 * 32 + x]);
            }
            // AllRegions[1] is the region edited through Region1Info.
            var building = Assert.Single(map.AllRegions[1].AllRegionBuildings);
            Assert.Equal("F002", building.BuildingCode);
            Assert.Equal(10, building.RefPosX);
            var decoration = Assert.Single(map.AllDecorations);
            Assert.Equal("树_1", decoration.DecorationName);
            // The decoration sits on the centre of cell (10, 10): 10.5 × 2.56 = 26.88 on both
            // ground axes.
            Assert.Equal(10.5f * 2.56f, decoration.WorldPosX, 0.01f);
            Assert.Equal(10.5f * 2.56f, decoration.WorldPosZ, 0.01f);
        }

        /// <summary>
        /// With no decoration chosen, the decoration panel's toggles and extra-scripts field write nothing and throw nothing.
        /// </summary>
        [Fact]
        public void DecorationFieldsWithNothingChosenChangeNothing()
        {
            var session = MapEditorScene.Start(Directory.CreateTempSubdirectory("mapeditor").FullName);
            var errors = new System.Text.StringBuilder();
            // Only logged exceptions add text, so an empty result means none was logged while the
            // commands ran.
            Application.logMessageReceived += (message, stackTrace, type) => errors.Append(type == LogType.Exception ? message : "");
            const string panel = "MapEditorUI/MapDecorationPanel/";
            foreach (string line in new[]
            {
                "click MapEditorUI/EditDecorator", "click " + panel + "IsRuin/Toggle", "click " + panel + "KeepWhenUnlockRegion/Toggle",
                "type " + panel + "ExtraScriptsInput A",
            })
            {
                MapEditorScene.Execute(session, line);
            }
            Assert.Equal("", errors.ToString());
        }

        /// <summary>
        /// A press on a panel button held and dragged into the world leaves the chosen decoration where it is.
        /// </summary>
        [Fact]
        public void APressOverThePanelDragsNoDecoration()
        {
            var session = StartWithATree(out _);
            foreach (string line in new[]
            {
                "click MapEditorUI/EditDecorator", "click MapEditorUI/MapDecorationPanel/OpenCloseBtn",
                "click MapEditorUI/MapDecorationPanel/DecoPanel/Mask/Content/树_1", "tap " + Cell(10, 10),
            })
            {
                MapEditorScene.Execute(session, line);
            }
            // The press starts over UI for one frame. The flag is then cleared and the drag moves
            // 200 pixels right, and the decoration must stay at 26.88.
            var press = Camera.main.WorldToScreenPoint(new Vector3(5f, 0f, 5f));
            EventSystem.current.PointerOverUI = true;
            Input.SetMouse(press, true);
            Engine.Step(Session.FrameTime);
            EventSystem.current.PointerOverUI = false;
            MapEditorScene.Drag(press.x, press.y, press.x + 200f, press.y);
            Assert.Equal(10.5f * 2.56f, Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData.WorldPosX, 0.01f);
        }

        /// <summary>
        /// The editor edits the game's map (copied into the data folder's Assets/Resources), and a new game on that
        /// folder reads the saved Map.json: its region 1 building moved, its new decoration in the world.
        /// </summary>
        [Fact]
        public void TheSavedMapIsTheNewGamesMap()
        {
            string dir = GameRun.NewDataFolder();
            Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/TextAsset"));
            Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/Sprites/Decoration"));
            // The game's Map.json is copied in first, and the editor opens it from the data
            // folder.
            File.Copy(Path.Combine(Resources.RootPath, "TextAsset/Map.json"), Path.Combine(dir, "Assets/Resources/TextAsset/Map.json"));
            File.WriteAllBytes(Path.Combine(dir, "Assets/Resources/Sprites/Decoration/花_1.png"), new byte[0]);
            var session = MapEditorScene.Start(dir);
            const string row = "MapEditorUI/MapRegionPanel/Mask/Content/Region0Info/InitBuildingList(Clone)/SingleBuildingInfo/";
            // Moves region 0's first building to (5, 13) and puts a 花_1 on cell (16, 16) with
            // region index 4, then saves.
            foreach (string line in new[]
            {
                "click MapEditorUI/EditRegion", "type " + row + "XInput 5", "type " + row + "YInput 13",
                "click MapEditorUI/EditDecorator", "click MapEditorUI/MapDecorationPanel/OpenCloseBtn",
                "click MapEditorUI/MapDecorationPanel/DecoPanel/Mask/Content/花_1", "tap " + Cell(16, 16),
                "type MapEditorUI/MapDecorationPanel/RegionIndexInput 4", "click MapEditorUI/SaveDataBtn",
            })
            {
                MapEditorScene.Execute(session, line);
            }

            var game = GameRun.Start(dir);
            var placed = GameRun.Model<EnvironmentModel>(Framework.Core.ModelFlag.Environment).MapSave.AllPlacedBuildings;
            // The entry keyed 5 + 13 × 28 = 369 stands for the typed position, and the building
            // there must be F001.
            Assert.Equal("F001", Assert.Single(placed, pair => pair.Key == 5 + 13 * 28).Value.BuildingCode);
            Assert.Contains("Decoration [sprite 花_1]", game.Tree("EnvironmentManager/Decoration"));
        }

        /// <summary>
        /// A click past the map's right edge chooses no block, so the state set next changes none (not the next row's first).
        /// </summary>
        [Fact]
        public void AClickOffTheMapChoosesNoBlock()
        {
            var session = MapEditorScene.Start(Directory.CreateTempSubdirectory("mapeditor").FullName);
            // Column 32 is one past the last column (0 to 31) of the 32-wide new map. Read as y ×
            // 32 + x, it would be 3 × 32 + 32 = 128, which is cell (0, 4), the next row's first.
            foreach (string line in new[] { "click MapEditorUI/EditMapBlock", "tap " + Cell(32, 3), "select MapEditorUI/MapBlockAttrPanel/Dropdown 1" })
            {
                MapEditorScene.Execute(session, line);
            }
            Assert.All(Framework.Singleton<MapEditor>.Instance.CurrentMapData.AllBlockStat, Assert.True);
        }

        [Fact]
        public void ResizeKeepsTheCellsInsideBothSizes()
        {
            // The same edits as before, then a resize to 6 × 40 = 240 cells.
            string dir = Directory.CreateTempSubdirectory("mapeditor").FullName;
            var session = MapEditorScene.Start(dir);
            foreach (string line in new[]
            {
                "click MapEditorUI/EditMapBlock", "tap " + Cell(3, 4), "select MapEditorUI/MapBlockAttrPanel/Dropdown 1",
                "click MapEditorUI/EditRegionBlock", "select MapEditorUI/MapRegionBlockPanel/RegionDropdown 2",
                "drag " + Cell(5, 5) + " " + Cell(8, 5),
                "click MapEditorUI/EditMapAttr", "type MapEditorUI/MapAttrPanel/MapWidthInput 6",
                "type MapEditorUI/MapAttrPanel/MapHeightInput 40", "click MapEditorUI/MapAttrPanel/VarifyMapBtn",
                "click MapEditorUI/SaveDataBtn",
            })
            {
                MapEditorScene.Execute(session, line);
            }

            var map = JsonUtility.FromJson<MapData>(File.ReadAllText(Path.Combine(dir, "Assets/Resources/TextAsset/Map.json")));
            Assert.Equal((6, 40), (map.Width, map.Height));
            Assert.Equal(240, map.AllBlockStat.Length);
            // Cells that lie in both sizes keep their (x, y): block (3, 4) is now at 4 × 6 + 3 =
            // 27, and of the painted row only (5, 5) fits the new width, at 35.
            Assert.Equal(new[] { 4 * 6 + 3 }, Enumerable.Range(0, 240).Where(i => !map.AllBlockStat[i]));
            Assert.Equal(new[] { 5 * 6 + 5 }, Enumerable.Range(0, 240).Where(i => map.AllBlockRegion[i] == 2));
            // Splitting the dump on Block(Clone) gives one more piece than there are blocks, so
            // this checks that 240 block clones were built for the new map.
            Assert.Equal(240, MapEditorScene.Execute(session, "tree MapEditorEnvironmentManager/Block").Split("Block(Clone)").Length - 1);
        }
    }
}
