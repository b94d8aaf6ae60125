/*
 * Plays the building catalogue, construction, facility upgrade and formula screens of a saved farm
 * through clicks and taps on scene paths, then checks coins, diamonds and the build, environment
 * and player models. Each test starts its own session with StartFarm, and the Player and
 * PlayerSystem properties look up the current game, so they are read only after that call.
 * PlayerSystem also sets balances directly, without the UI, before a screen is tried. Shown reads
 * a label from the session's tree dump, and Wait lets timed popups and constructions run on.
 */
using Framework;
using Framework.Core;
using Host;
using Model;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The building screens, played through their own buttons on a farm past the guide: the storehouse and truck
    /// station where the guide builds them, a mill and a bakery beside them and no wheat field yet (the first row of
    /// the catalogue), saved and started again from that save: farm level 2, 500 coins, 50 diamonds, bread formula.
    /// </summary>
    public class BuildingScreenTests
    {
        /// <summary>
        /// Scene paths of cloned screens: the catalogue, detail and formula screens hang under
        /// UIManager/Normal, and the speed-up and message popups under UIManager/Tips.
        /// </summary>
        private const string Catalogue = "UIManager/Normal/CreateBuildingUI(Clone)";
        /// <summary>
        /// The first SingleBuildingInfo(Clone) row of the catalogue list, which on this farm is the
        /// wheat field, F002, as the first test asserts.
        /// </summary>
        private const string FirstRow = Catalogue + "/Bg/BuildingList/Mask/Content/SingleBuildingInfo(Clone)";
        private const string Detail = "UIManager/Normal/BuildingDetailUI(Clone)/Bg";
        private const string Formulas = "UIManager/Normal/FormulaUpgradeUI(Clone)/Bg";
        private const string SpeedUp = "UIManager/Tips/BuildTimeSpeedUpUI(Clone)/Bg";
        private const string Message = "UIManager/Tips/MessageHintUI(Clone)/Bg/ContentText";

        /// <summary>
        /// Evaluated on every read, so no model is cached between tests.
        /// </summary>
        private static PlayerModel Player => GameRun.Model<PlayerModel>(ModelFlag.Player);

        /// <summary>
        /// Used to take or give coins and diamonds directly, tagged "test", so each screen is tried
        /// against a balance set up in advance.
        /// </summary>
        private static PlayerSystem PlayerSystem => CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player);

        /// <summary>
        /// Each tuple is a building code and a cell: F100 at (11, 10) and F103 at (14, 10), the
        /// mill and the bakery that later tests recycle and tap. The out value is not needed.
        /// </summary>
        private static Session StartFarm()
        {
            return GameRun.StartSaved(out _, ("F100", 11, 10), ("F103", 14, 10));
        }

        /// <summary>
        /// Takes the text between the first two double quotes of the node's tree dump. A dump with
        /// no quote leaves index 1 outside the split array and throws IndexOutOfRangeException.
        /// </summary>
        private static string Shown(Session session, string path)
        {
            return session.Tree(path).Split('"')[1];
        }

        /// <summary>
        /// The half-second wait runs frames before any catalogue row is clicked.
        /// </summary>
        private static void OpenCatalogue(Session session)
        {
            session.Click("UIManager/Background/MainBottomUI(Clone)/BuildingPanel");
            session.Wait(0.5f);
        }

        [Fact]
        public void BuildingAWheatFieldFromTheCatalogueChargesItsPriceAndRaisesIt()
        {
            var session = StartFarm();
            OpenCatalogue(session);
            Assert.Equal("Wheat Field", Shown(session, FirstRow + "/NameText"));
            session.Click(FirstRow + "/BuildBtn");
            session.Click("WorldUIManager/BuildingEditUI(Clone)/ConfirmBtn");

            // 500 − 400 means the wheat field costs 100 coins, already taken when Build is pressed
            // (see the next test). After Confirm it counts as one F002 under construction.
            Assert.Equal(400, (int)Player.Coin);
            Assert.Equal(1, GameRun.Model<BuildModel>(ModelFlag.Build).GetSpecificUnderConstructionBuildingAmount("F002"));
            // Waits the F002 build time from build data index 0, plus half a second, after which
            // the site counts as a finished facility.
            session.Wait(DataManager.Instance.GetFacilityBuildData("F002", 0).BuildTimeCost + 0.5f);
            Assert.Equal(1, GameRun.Model<EnvironmentModel>(ModelFlag.Environment).GetSpecificFacilityBuildingAmount("F002"));
        }

        [Fact]
        public void CancellingAPlacementGivesThePriceBackAndTheAllowanceEndsTheCatalogueRow()
        {
            var session = StartFarm();
            OpenCatalogue(session);
            session.Click(FirstRow + "/BuildBtn");
            // The price leaves the purse at the Build press, before any placement is confirmed.
            // Cancel hands all 100 back and leaves nothing under construction.
            Assert.Equal(400, (int)Player.Coin);
            session.Click("WorldUIManager/BuildingEditUI(Clone)/CancelBtn");
            Assert.Equal(500, (int)Player.Coin);
            Assert.Equal(0, GameRun.Model<BuildModel>(ModelFlag.Build).GetSpecificUnderConstructionBuildingAmount("F002"));

            // A second build, confirmed this time, fills the row's count to 1/1. The row then
            // shows CompleteMark and has no BuildBtn.
            OpenCatalogue(session);
            session.Click(FirstRow + "/BuildBtn");
            session.Click("WorldUIManager/BuildingEditUI(Clone)/ConfirmBtn");
            OpenCatalogue(session);
            Assert.Equal("1/1", Shown(session, FirstRow + "/ExistInfo"));
            Assert.Contains("CompleteMark", session.Tree(FirstRow));
            Assert.DoesNotContain("BuildBtn", session.Tree(FirstRow));
        }

        /// <summary>
        /// The mill put away in the inventory from the layout screen is copy 1, so a mill built after it is copy 2.
        /// </summary>
        [Fact]
        public void AMillBuiltWhileOneIsInTheInventoryIsTheNextCopy()
        {
            var session = StartFarm();
            // Recycling first empties (11, 10) and puts one mill in the inventory. Only then is a
            // new mill started on the same cell, so its copy number comes out as 2.
            GameRun.RecycleInLayoutEditing(session, "F100", 11, 10);
            Assert.Equal(1, Player.GetBuildingAmountInInventory("F100"));

            GameRun.StartConstruction("F100", 11, 10);
            session.Wait(DataManager.Instance.GetFacilityBuildData("F100", 1).BuildTimeCost + 0.5f);
            Assert.Equal(2, GameRun.Model<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildingData(new Vector2Int(11, 10)).PlaceTime);
        }

        [Fact]
        public void ShortOfCoinsTheBuildButtonOnlyShowsTheMessage()
        {
            var session = StartFarm();
            // 500 − 450 leaves 50 coins, less than the 100 the wheat field costs.
            PlayerSystem.ConsumeCoin(450, "test");
            OpenCatalogue(session);
            session.Click(FirstRow + "/BuildBtn");

            // The press only shows the message: coins stay at 50, the catalogue stays open and
            // nothing is under construction.
            Assert.Equal("Not enough coins", Shown(session, Message));
            Assert.Equal(50, (int)Player.Coin);
            Assert.Contains("CreateBuildingUI", session.Tree("UIManager/Normal"));
            Assert.Equal(0, GameRun.Model<BuildModel>(ModelFlag.Build).GetSpecificUnderConstructionBuildingAmount("F002"));
        }

        [Fact]
        public void FinishingAConstructionNeedsADiamondForEachTenSecondsLeft()
        {
            var session = StartFarm();
            OpenCatalogue(session);
            session.Click(FirstRow + "/BuildBtn");
            session.Click("WorldUIManager/BuildingEditUI(Clone)/ConfirmBtn");
            // The wait lets the construction's BuildTimeUI appear before its SpeedUpBtn is
            // clicked.
            session.Wait(0.5f);
            session.Click("WorldUIManager/BuildTimeUI(Clone)/SpeedUpBtn");
            Assert.Equal("1", Shown(session, SpeedUp + "/CompleteBtn/DiamondAmount"));

            // Spends all 50 diamonds. The 0.1 s wait runs frames between the balance change and
            // the click, and the same happens after the refill.
            PlayerSystem.ConsumeCrystal(50, "test");
            session.Wait(0.1f);
            session.Click(SpeedUp + "/CompleteBtn");
            Assert.Equal("Not enough diamonds", Shown(session, Message));
            Assert.Equal(1, GameRun.Model<BuildModel>(ModelFlag.Build).GetSpecificUnderConstructionBuildingAmount("F002"));

            PlayerSystem.AddCrystal(50, "test");
            session.Wait(0.1f);
            session.Click(SpeedUp + "/CompleteBtn");
            session.Wait(0.5f);
            // 50 refilled and 1 spent on the finish leaves 49. The field is built at once and the
            // popup is closed.
            Assert.Equal(49, Player.Crystal);
            Assert.Equal(1, GameRun.Model<EnvironmentModel>(ModelFlag.Environment).GetSpecificFacilityBuildingAmount("F002"));
            Assert.DoesNotContain("BuildTimeSpeedUpUI", session.Tree("UIManager/Tips"));
        }

        [Fact]
        public void AConstructionTappedAgainInLayoutEditingHasNoRecycleButtonAndLandsOnTheBuildingLayer()
        {
            var session = StartFarm();
            GameRun.StartConstruction("F002", 14, 13);
            var building = Object.FindObjectOfType<ConstructionHint>();
            session.Click("UIManager/Background/MainBottomUI(Clone)/ChangeBuildingLayout");
            // The tap point is the centre of the site's box collider, taken from local to world
            // space and then to screen pixels through the main camera.
            Vector3 point = Camera.main.WorldToScreenPoint(building.transform.TransformPoint(building.BoxCollider.center));
            // Two taps on the same point, half a second apart; the second is the "tapped again"
            // case the asserts check.
            session.Tap(point.x, point.y);
            session.Wait(0.5f);
            session.Tap(point.x, point.y);

            Assert.False(Engine.FindByPath("UIManager/Normal/EditLayoutUI(Clone)/RecycleBtn").activeSelf);
            session.Click("UIManager/Normal/EditLayoutUI(Clone)/CompleteBtn");
            Assert.All(building.GetComponentsInChildren<SpriteRenderer>(), renderer => Assert.Equal("Building", renderer.sortingLayerName));
        }

        [Fact]
        public void UpgradingTheBakeryFromItsPanelChargesTheUpgradePrice()
        {
            var session = StartFarm();
            GameRun.TapBuilding(session, "F103");
            Assert.Equal("Bakery", Shown(session, Detail + "/NameBottom/Name"));
            session.Click(Detail + "/UpgradeBtn");

            // Level 1 to 2 costs 200 coins (500 − 300). The panel then shows level 2 and the next
            // step's price, 500.
            Assert.Equal(2, GameRun.Model<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F103")[0].BuildingLevel);
            Assert.Equal(300, (int)Player.Coin);
            Assert.Equal("Level: 2", Shown(session, Detail + "/LevelBottom/BuildingLevel"));
            Assert.Equal("500", Shown(session, Detail + "/UpgradeBtn/CoinAmount"));
        }

        [Fact]
        public void AFacilityUpgradeNeedsTheCoinsAndStopsAtTheTopLevel()
        {
            var session = StartFarm();
            // 100 coins are left, under the 200 the first step asks, so the press only shows the
            // message and the level stays at 1.
            PlayerSystem.ConsumeCoin(400, "test");
            GameRun.TapBuilding(session, "F103");
            session.Click(Detail + "/UpgradeBtn");
            Assert.Equal("Not enough coins", Shown(session, Message));
            Assert.Equal(1, GameRun.Model<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F103")[0].BuildingLevel);
            Assert.Equal(100, (int)Player.Coin);

            // 100 + 600 = 700 pays both steps exactly: 200 to reach level 2 and 500 to reach level
            // 3, leaving 0.
            PlayerSystem.AddCoin(600, "test");
            session.Click(Detail + "/UpgradeBtn");
            session.Click(Detail + "/UpgradeBtn");
            Assert.Equal(3, GameRun.Model<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F103")[0].BuildingLevel);
            Assert.Equal(0, (int)Player.Coin);
            // At level 3, the top, the panel has no UpgradeBtn and shows MaxLevelHint instead.
            string panel = session.Tree(Detail);
            Assert.DoesNotContain("UpgradeBtn", panel);
            Assert.Contains("MaxLevelHint", panel);
        }

        [Fact]
        public void UpgradingTheBreadFormulaChargesItsPriceAndRaisesTheBreadBonus()
        {
            var session = StartFarm();
            session.Click("UIManager/Background/MainBottomUI(Clone)/FormulaPanel");
            // Raising the bread formula from level 1 to 2 costs 100 coins (500 − 400).
            session.Click(Formulas + "/BreadFormula/UpgradeBtn");
            Assert.Equal(2, Player.GetFormulaLevel(ProductType.Bread));
            Assert.Equal(400, (int)Player.Coin);
            Assert.Equal("Level: 2", Shown(session, Formulas + "/BreadFormula/Level"));

            // The recommended row is also the bread formula. This press takes it to level 3 for
            // 300 coins (400 − 100), and the bread row's next price then reads 800.
            session.Click(Formulas + "/RecommendedFormula/UpgradeBtn");
            Assert.Equal(3, Player.GetFormulaLevel(ProductType.Bread));
            Assert.Equal(100, (int)Player.Coin);
            Assert.Equal("Level: 3", Shown(session, Formulas + "/RecommendedFormula/Level"));
            Assert.Equal("800", Shown(session, Formulas + "/BreadFormula/UpgradeBtn/CoinAmount"));
        }

        [Fact]
        public void AFormulaUpgradeNeedsTheCoinsAndStopsAtTheTopLevel()
        {
            var session = StartFarm();
            // 500 − 450 leaves 50 coins, below the 100 the first formula step costs.
            PlayerSystem.ConsumeCoin(450, "test");
            session.Click("UIManager/Background/MainBottomUI(Clone)/FormulaPanel");
            // The recommended upgrade's button is off without the coins: a press does nothing.
            session.Click(Formulas + "/RecommendedFormula/UpgradeBtn");
            Assert.False(GameRun.Showing("MessageHintUI"));
            Assert.Equal(1, Player.GetFormulaLevel(ProductType.Bread));

            // 50 + 3150 = 3200 pays the four steps exactly: 100 + 300 + 800 leaves 2000 for level
            // 4 to 5, ending at 0 coins.
            PlayerSystem.AddCoin(3150, "test");
            for (int i = 0; i < 4; i++)
            {
                session.Click(Formulas + "/BreadFormula/UpgradeBtn");
            }
            Assert.Equal(5, Player.GetFormulaLevel(ProductType.Bread));
            Assert.Equal(0, (int)Player.Coin);
            // At the top level the recommended row is gone and the bread row shows MaxLevelHint.
            string panel = session.Tree(Formulas);
            Assert.DoesNotContain("RecommendedFormula", panel);
            Assert.Contains("MaxLevelHint", session.Tree(Formulas + "/BreadFormula"));
        }
    }
}
