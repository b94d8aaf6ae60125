/*
 * Runs the rabbits, the storehouse conveyor and the truck end to end. Each test starts a session
 * from the saved farm and builds or taps buildings through GameRun. It then polls model state with
 * WaitFor until a condition holds or a time limit runs out. A building's one rabbit comes from
 * RabbitModel, storehouse counts from the PlayerModel's per-type display dictionary, and screen
 * text from Session.Tree dumps whose lines carry quoted values.
 */
using System;
using System.Linq;
using Data;
using Framework;
using Framework.Core;
using Host;
using Model;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rabbits, the storehouse conveyor and the truck, on a farm whose storehouse and truck station were built where
    /// the guide builds them, saved, and started again from that save.
    /// </summary>
    public class RabbitTests
    {
        private static PlayerSystem Player => CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player);

        /// <summary>
        /// Advances the session one Session.FrameTime at a time until the condition holds or the
        /// waited time reaches the limit. It returns a fresh check of the condition, so a condition
        /// that turns true on the last step still counts as a pass.
        /// </summary>
        private static bool WaitFor(Session session, Func<bool> condition, float seconds)
        {
            for (float waited = 0; waited < seconds && !condition(); waited += Session.FrameTime)
            {
                session.Wait(Session.FrameTime);
            }
            return condition();
        }

        private static Rabbit RabbitOf(BuildingPlaceSaveData facility)
        {
            // Single throws when the building has no rabbit or more than one, so every caller also
            // checks that there is exactly one.
            return GameRun.Model<RabbitModel>(ModelFlag.Rabbit).GetRabbitList(facility).Single();
        }

        private static int InStorehouse(string productCode)
        {
            ProductType type = DataManager.Instance.GetProductData(productCode).ProductType;
            // A product the storehouse does not show counts as 0 rather than throwing.
            return GameRun.Model<PlayerModel>(ModelFlag.Player).GetStoreHouseSpecificProductTypeShowToPlayerInfo(type).TryGetValue(productCode, out int amount) ? amount : 0;
        }

        [Fact]
        public void FacilityRabbitCarriesItsProductToTheStorehouse()
        {
            var session = GameRun.StartSaved(out _);
            // The Tree dump prints text in quotes, so splitting on the quote character and taking
            // element 1 yields the value: a line such as Text "1" gives "1".
            Assert.Equal("1", session.Tree("UIManager/Tips/MainTopUI(Clone)/PlayerInfoPanel/Bottom/RabbitAmount/Text").Split('"')[1]);

            var field = GameRun.Build(session, "F002", 10, 11);
            Assert.Equal("Rabbit(Clone)", RabbitOf(field).name);
            Assert.Equal("2", session.Tree("UIManager/Tips/MainTopUI(Clone)/PlayerInfoPanel/Bottom/RabbitAmount/Text").Split('"')[1]);

            // Waits up to 40 seconds for exactly one carry load of the new field's rabbit to reach
            // the storehouse.
            Assert.True(WaitFor(session, () => InStorehouse("I002") == RabbitOf(field).RabbitCarryAmount, 40));
            // The displayed count must match the raw storehouse dictionary; its indexer throws if
            // the product was never stored.
            Assert.Equal(InStorehouse("I002"), GameRun.Model<PlayerModel>(ModelFlag.Player).AllProductInStoreHouse["I002"]);

            GameRun.TapBuilding(session, "F206");
            string inventory = session.Tree("UIManager/Normal/InventoryUI(Clone)/Bg/ItemRoot");
            Assert.Contains("Icon [image I002]", inventory);
            // The inventory row shows the same count after a multiplication sign, for example ×3
            // for three units.
            Assert.Contains("Amount \"×" + InStorehouse("I002") + "\"", inventory);
        }

        [Fact]
        public void TruckRabbitFillsTheTruckWhichSellsItsLoadLeavesAndComesBack()
        {
            var session = GameRun.StartSaved(out _);
            var truck = GameRun.Model<TruckModel>(ModelFlag.Truck);
            // Takes the first saved F201 building; the cast throws unless its rabbit is a
            // TruckRabbit.
            var rabbit = (TruckRabbit)RabbitOf(GameRun.Model<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F201")[0]);
            ProductData bread = DataManager.Instance.GetProductData("I006");
            // Sale price per unit is the product's base value plus the value from its level 0
            // formula row.
            var price = bread.Value + DataManager.Instance.GetFormulaLevelData(ProductType.Bread, 0).ProductValue.Value;
            var coins = GameRun.Model<PlayerModel>(ModelFlag.Player).Coin;
            // Puts one unit more than the truck holds, so exactly one unit must stay behind: with
            // capacity N, N+1 go in, N are loaded and sold, and 1 remains.
            Player.RabbitPutProductToStoreHouseShelf("I006", truck.MaxTruckCapcity + 1);

            // Full but showing no products means the load has been sold while the truck is still
            // away.
            Assert.True(WaitFor(session, () => truck.IsTruckRealFull && truck.AllProductsInTruckShowToPlayer.Count == 0, 120));
            // Coins grow by price times capacity, so nothing beyond one full load was sold.
            Assert.Equal(coins + price * truck.MaxTruckCapcity, GameRun.Model<PlayerModel>(ModelFlag.Player).Coin);
            Assert.Equal(1, InStorehouse("I006"));

            // Once the truck is back the rabbit works again, and the truck must no longer count as
            // full.
            Assert.True(WaitFor(session, () => rabbit.IsRabbitWorking, 10));
            Assert.False(truck.IsTruckRealFull);
            // The leftover unit is then carried over, emptying the storehouse.
            Assert.True(WaitFor(session, () => truck.AllProductsInTruckShowToPlayer.Count == 1, 30));
            Assert.Equal(0, InStorehouse("I006"));
        }

        [Fact]
        public void TruckLeavesFullAtTheCapacityOfItsStationsNewLevel()
        {
            var session = GameRun.StartSaved(out _);
            var truck = GameRun.Model<TruckModel>(ModelFlag.Truck);
            // Gives enough coins for the upgrade pressed in the truck detail screen, after which
            // capacity must be 15.
            Player.AddCoin(1000, "test", false);
            GameRun.TapBuilding(session, "F201");
            session.Click("UIManager/Normal/TruckDetailUI(Clone)/Bg/UpgradeBtn");
            Assert.Equal(15, truck.MaxTruckCapcity);

            // Sixteen units, one more than the new capacity, so a truck leaving full proves it
            // used the upgraded limit.
            Player.RabbitPutProductToStoreHouseShelf("I006", 16);

            Assert.True(WaitFor(session, () => truck.IsTruckRealFull && truck.AllProductsInTruckShowToPlayer.Count == 0, 180));
            Assert.Equal(15, truck.ProductRealAmount);
        }

        [Fact]
        public void RabbitShowsTheLackBubbleUntilTheStorehouseHoldsTheMaterialThenBringsIt()
        {
            var session = GameRun.StartSaved(out _);
            var mill = GameRun.Build(session, "F100", 13, 11);
            var rabbit = RabbitOf(mill);
            // The bubble is identified by sitting at the rabbit's bubble point; Unity's Vector3
            // equality tolerates tiny float differences.
            Func<bool> bubbleShown = () => UnityEngine.Object.FindObjectsOfType<LackMatBubbleUI>()
                .Any(bubble => bubble.transform.position == rabbit.bubblePt.position);
            Assert.True(WaitFor(session, bubbleShown, 10));

            // Puts the four units straight into the storehouse, without any rabbit carrying them.
            GameRun.Model<PlayerModel>(ModelFlag.Player).IncreaseProductToStoreHouse("I002", 4);

            Assert.True(WaitFor(session, () => !bubbleShown(), 5));
            // The storehouse must be emptied and the mill must hold some product, so the rabbit
            // fetched the material and the mill used it.
            Assert.True(WaitFor(session, () => InStorehouse("I002") == 0 && GameRun.Model<PlayerModel>(ModelFlag.Player).GetFacilityProductRealAmount(mill) > 0, 40));
        }

        [Fact]
        public void AMillBubbleHiddenByANewWheatFieldStaysHiddenAfterLayoutEditing()
        {
            var session = GameRun.StartSaved(out _);
            GameRun.Build(session, "F100", 13, 11);
            // Fetches the mill's controller by code and cell; the cast throws if it is not a
            // UsualProductionalFacility.
            var mill = (UsualProductionalFacility)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl("F100", new Vector2Int(13, 11));
            Func<bool> bubbleShown = () => UnityEngine.Object.FindObjectsOfType<LackMatBubbleUI>()
                .Any(bubble => bubble.transform.position == mill.GetFacilityLackMatBubblePoint());
            Assert.True(WaitFor(session, bubbleShown, 10));
            GameRun.Build(session, "F002", 10, 11);
            // Checked at once, with no wait, right after the F002 is built.
            Assert.False(bubbleShown());

            session.Click("UIManager/Background/MainBottomUI(Clone)/ChangeBuildingLayout");
            // Enters layout editing and completes it without moving anything; the bubble must not
            // be brought back.
            session.Click("UIManager/Normal/EditLayoutUI(Clone)/CompleteBtn");
            Assert.False(bubbleShown());
        }

        [Fact]
        public void StorehouseConveyorTakesGoodsBroughtWhileItsShelfIsFull()
        {
            var session = GameRun.StartSaved(out _);
            Player.RabbitPutProductToStoreHouseShelf("I002", 9);
            Player.RabbitPutProductToStoreHouseShelf("I003", 2);

            // A fixed wait rather than polling, since both products must have arrived by the end.
            session.Wait(10);

            Assert.Equal(9, InStorehouse("I002"));
            Assert.Equal(2, InStorehouse("I003"));
        }

        [Fact]
        public void RabbitPausedWhileABuildingIsPlacedCarriesOnAfterTheCancel()
        {
            var session = GameRun.StartSaved(out _);
            var field = GameRun.Build(session, "F002", 10, 11);
            var rabbit = RabbitOf(field);
            // Waits until the rabbit is mid pick-up, so the pause below interrupts a carry.
            Assert.True(WaitFor(session, () => rabbit.IsPlayingPickItemAnim, 10));

            // Starts placing a building through the system directly, which opens the placement
            // editor.
            CALRENOFrame.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).TryBuildNewBuilding(DataManager.Instance.GetBuildingData("F100"));
            session.Wait(1);
            // The rabbit is hidden while a building is being placed.
            Assert.False(rabbit.gameObject.activeSelf);
            session.Click("WorldUIManager/BuildingEditUI(Clone)/CancelBtn");

            // Cancelling must show the rabbit again at once, and the field must then receive some
            // material within 5 seconds.
            Assert.True(rabbit.gameObject.activeSelf);
            Assert.True(WaitFor(session, () => GameRun.Model<ProductionModel>(ModelFlag.Production).GetFacilityMaterials(field)["I001"] > 0, 5));
        }
    }
}
