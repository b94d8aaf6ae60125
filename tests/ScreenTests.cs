/*
 * Plays the remaining screens through their own buttons and checks the models behind them. Session
 * clicks, slides, drags and taps drive the screens, and the PlayerModel and the other models are
 * read back through GameRun.Model. BeAway fakes time away by moving the offline model's last date
 * back while the game is paused, so resuming computes offline income. OpenCheats enables the cheat
 * panel through the settings screen so that a test can jump to late mission, level or region
 * states. Several tests quit and start again from the same folder to check what survives a
 * restart.
 */
using BigInteger = System.Numerics.BigInteger;
using Framework;
using Framework.Core;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The other screens, played through their own buttons on a farm past the guide (storehouse and truck station
    /// built, saved, started again): missions, offline income, ads, settings, the music box and cheats.
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// Missions, Ads and Cheats end in a slash and are prefixes for child paths. Offline has
        /// none, because it is also clicked on its own to close the panel.
        /// </summary>
        private const string Missions = "UIManager/Normal/MissionUI(Clone)/Bg/";
        private const string Offline = "UIManager/Tips/OfflineResourceUI(Clone)";
        private const string Ads = "UIManager/Tips/AdvertisePopoutWinUI(Clone)/Bg/";
        private const string Cheats = "UIManager/OutGame/CheatUI(Clone)/Bg/";

        private static PlayerModel Player => GameRun.Model<PlayerModel>(ModelFlag.Player);

        /// <summary>
        /// The toggle in settings is set and the settings panel closed by clicking its root before
        /// the cheat panel's OpenCloseBtn is pressed.
        /// </summary>
        private static void OpenCheats(Session session)
        {
            session.Click("UIManager/Tips/MainTopUI(Clone)/SettingBtn");
            session.Click("UIManager/Tips/SettingUI(Clone)/CheatSetting/CheatToggle");
            session.Click("UIManager/Tips/SettingUI(Clone)");
            session.Click("UIManager/OutGame/CheatUI(Clone)/OpenCloseBtn");
        }

        /// <summary>
        /// Leaves the game for that long: the pause records the time, the device's clock moves on, then the resume.
        /// </summary>
        private static void BeAway(Session session, double minutes)
        {
            session.Pause(true);
            var offline = GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome);
            // Moves the recorded date back rather than waiting: with 10 minutes, resuming sees a
            // date 10 minutes earlier.
            offline.LastOfflineDate = offline.LastOfflineDate.AddMinutes(-minutes);
            session.Pause(false);
        }

        [Fact]
        public void ClaimedMissionRewardFliesToTheCoinsAndTheNextMissionTakesTheRow()
        {
            var session = GameRun.StartSaved(out _);
            BigInteger coins = Player.Coin;
            session.Click("UIManager/Background/MainBottomUI(Clone)/MissionBtn");
            // Row 0 starts complete at 1/1.
            Assert.Equal("1/1", GameRun.TextAt(Missions + "Mission0/ProgressBottom/ProgressText"));

            session.Click(Missions + "Mission0/GainBtn");

            // The claim pays 200 coins, and eight coin images fly toward the counter.
            Assert.Equal(coins + 200, Player.Coin);
            var flying = Engine.FindByPath("UIManager/Tips/ResourceCollectUI(Clone)").GetComponentsInChildren<Image>();
            Assert.Equal(8, flying.Length);
            Assert.All(flying, image => Assert.Equal("Coin", image.sprite.name));
            // MissionIndex 1 means the next mission now occupies row 0, starting at 0/1 with its
            // claim button disabled.
            Assert.Equal(1, GameRun.Model<MissionModel>(ModelFlag.Mission).Missions[0].MissionIndex);
            Assert.Equal("0/1", GameRun.TextAt(Missions + "Mission0/ProgressBottom/ProgressText"));
            Assert.False(Engine.FindByPath(Missions + "Mission0/GainBtn").GetComponent<Button>().interactable);
            session.Wait(1.5f);
            // After 1.5 seconds the flying images have all been removed.
            Assert.Empty(Engine.FindByPath("UIManager/Tips/ResourceCollectUI(Clone)").GetComponentsInChildren<Image>());
        }

        [Fact]
        public void LastMissionsPayCoinsOrDiamondsAndTheirRowsCloseWhenNoneIsLeft()
        {
            var session = GameRun.StartSaved(out _);
            OpenCheats(session);
            // Completes all missions but the last three, then closes the cheat panel and opens the
            // missions screen.
            session.Click(Cheats + "CompleteAllMissionRemain3");
            session.Click("UIManager/OutGame/CheatUI(Clone)/OpenCloseBtn");
            session.Click("UIManager/Background/MainBottomUI(Clone)/MissionBtn");
            BigInteger coins = Player.Coin;
            int diamonds = Player.Crystal;

            session.Click(Missions + "Mission1/GainBtn");
            // Row 1 pays 20 crystals and flies crystal images.
            Assert.Equal(diamonds + 20, Player.Crystal);
            Assert.Equal("Crystal", Engine.FindByPath("UIManager/Tips/ResourceCollectUI(Clone)").GetComponentInChildren<Image>().sprite.name);
            session.Click(Missions + "Mission0/GainBtn");

            Assert.Equal(coins + 1000, Player.Coin);
            // With nothing left both rows are hidden and the model's first mission slot is null.
            Assert.False(Engine.FindByPath(Missions + "Mission0").activeSelf);
            Assert.False(Engine.FindByPath(Missions + "Mission1").activeSelf);
            Assert.Null(GameRun.Model<MissionModel>(ModelFlag.Mission).Missions[0]);
        }

        [Fact]
        public void OfflineIncomeIsCollectedOnceOrDoubledByAnAd()
        {
            // Builds an F103 at 14,10 in the saved farm so that time away earns income.
            var session = GameRun.StartSaved(out _, ("F103", 14, 10));
            BigInteger coins = Player.Coin;

            BeAway(session, 10);
            BigInteger income = GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome).OfflineIncomeAccu;
            Assert.True(income > 0);
            // The panel shows the income formatted by Price.PriceTranslation.
            Assert.Equal(Price.PriceTranslation(income), GameRun.TextAt(Offline + "/Bg/Amount"));
            session.Click(Offline + "/Bg/Btn");
            Assert.Equal(coins + income, Player.Coin);
            Assert.False(GameRun.Showing("OfflineResourceUI"));

            // A second absence of the same length earns the same amount again.
            BeAway(session, 10);
            session.Click(Offline + "/Bg/WatchAdBtn");
            session.Wait(2);
            // The ad doubles that second amount: with income 50, coins rise by 50, then by 100,
            // for 150 in all, which is 3 × income.
            Assert.Equal(coins + 3 * income, Player.Coin);
            // Collecting clears the accumulator.
            Assert.Equal(0, GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome).OfflineIncomeAccu);
        }

        [Fact]
        public void OfflineIncomeNeedsTheMinimumTimeAwayAndStopsGrowingAfterTheMaximum()
        {
            var session = GameRun.StartSaved(out _, ("F103", 14, 10));
            var offline = GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome);

            // One minute short of the minimum earns nothing and shows no panel.
            BeAway(session, DataManager.Instance.SValue.minOfflineMin - 1);
            Assert.False(GameRun.Showing("OfflineResourceUI"));
            Assert.Equal(0, offline.OfflineIncomeAccu);

            BeAway(session, DataManager.Instance.SValue.maxOfflineMin);
            BigInteger atMaximum = offline.OfflineIncomeAccu;
            // Collecting resets the accumulator, so the next check compares a fresh amount with
            // the cap.
            session.Click(Offline + "/Bg/Btn");
            BeAway(session, DataManager.Instance.SValue.maxOfflineMin * 3);
            // Three times the maximum absence earns exactly what the maximum earned.
            Assert.Equal(atMaximum, offline.OfflineIncomeAccu);
        }

        [Fact]
        public void OfflineIncomeLeftUncollectedWaitsBehindTheOfflineIconAndAddsUp()
        {
            var session = GameRun.StartSaved(out _, ("F103", 14, 10));
            BigInteger coins = Player.Coin;
            BeAway(session, 10);
            BigInteger income = GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome).OfflineIncomeAccu;

            // Clicking the panel's root closes it without collecting, and the offline icon is
            // shown instead.
            session.Click(Offline);
            Assert.True(GameRun.Showing("OfflineIncomeUI"));
            BeAway(session, 10);
            session.Click(Offline);
            // The icon reopens the panel, which now shows both absences added together.
            session.Click("UIManager/Normal/OfflineIncomeUI(Clone)/Image");
            Assert.Equal(Price.PriceTranslation(income * 2), GameRun.TextAt(Offline + "/Bg/Amount"));
            session.Click(Offline + "/Bg/Btn");

            Assert.Equal(coins + income * 2, Player.Coin);
            // Collecting from the reopened panel pays the sum and removes the icon.
            Assert.False(GameRun.Showing("OfflineIncomeUI"));
        }

        [Fact]
        public void AnAdForCoinsStartsTheCoinCooldownOnly()
        {
            var session = GameRun.StartSaved(out _);
            BigInteger coins = Player.Coin;
            session.Click("UIManager/Tips/MainTopUI(Clone)/PlayerInfoPanel/Bottom/Coin/Icon");
            // Clicking the coin icon opens the ad popup, which offers 1000 coins, shown as +1.00K.
            Assert.Equal("+1.00K", GameRun.TextAt(Ads + "CoinAmount"));

            session.Click(Ads + "WatchAdCoinBtn");
            session.Wait(2);

            Assert.Equal(coins + 1000, Player.Coin);
            Assert.False(Engine.FindByPath(Ads + "WatchAdCoinBtn").GetComponent<Button>().interactable);
            // Only the coin button enters its cooldown; the diamond button stays usable and its
            // timer text is empty.
            Assert.StartsWith("4", GameRun.TextAt(Ads + "CoinTime"));
            Assert.True(Engine.FindByPath(Ads + "WatchAdDiaBtn").GetComponent<Button>().interactable);
            Assert.Equal(string.Empty, GameRun.TextAt(Ads + "DiaTime"));
            // Pressing the coin button during its cooldown adds no coins.
            session.Click(Ads + "WatchAdCoinBtn");
            session.Wait(2);
            Assert.Equal(coins + 1000, Player.Coin);
        }

        [Fact]
        public void VolumesSetInSettingsAreKeptAfterARestart()
        {
            var session = GameRun.StartSaved(out string dir);
            session.Click("UIManager/Tips/MainTopUI(Clone)/SettingBtn");
            session.Slide("UIManager/Tips/SettingUI(Clone)/Bg/MusicVolume", 0.3f);
            session.Slide("UIManager/Tips/SettingUI(Clone)/Bg/SoundVolume", 0.2f);
            session.Click("UIManager/Tips/SettingUI(Clone)");
            // No GameRun.Save is called, so the volumes must be kept by the settings screen
            // itself.
            session.Quit();

            session = GameRun.Start(dir);
            session.Click("UIManager/Tips/MainTopUI(Clone)/SettingBtn");

            Assert.Equal(0.3f, Engine.FindByPath("UIManager/Tips/SettingUI(Clone)/Bg/MusicVolume").GetComponent<Slider>().value);
            Assert.Equal(0.2f, Engine.FindByPath("UIManager/Tips/SettingUI(Clone)/Bg/SoundVolume").GetComponent<Slider>().value);
        }

        [Fact]
        public void AnotherTrackPlayedOnTheMusicBoxIsPlayedAgainAfterARestart()
        {
            var session = GameRun.StartSaved(out string dir);
            GameRun.Build(session, "F203", 14, 12);
            var building = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl("F203", new Vector2Int(14, 12));
            // Screen position of the building's collider centre, used to bring it into view and
            // tap it.
            Vector3 point = Camera.main.WorldToScreenPoint(building.transform.TransformPoint(building.BoxCollider.center));
            // Drags from 540,960, half of 1080 by 1920, to the point mirroring the building's,
            // then recomputes the building's screen position, since the drag moved the view.
            session.Drag(540, 960, 1080 - point.x, 1920 - point.y);
            point = Camera.main.WorldToScreenPoint(building.transform.TransformPoint(building.BoxCollider.center));
            session.Tap(point.x, point.y);
            var rows = Engine.FindByPath("UIManager/Normal/MusicBoxUI(Clone)/Bg/Mask/Content").transform;
            // The first row's button is disabled at first and must become enabled once another
            // track plays.
            Assert.False(rows.GetChild(0).Find("PlayBtn").GetComponent<Button>().interactable);
            // The third track costs diamonds and is not unlocked.
            Assert.False(rows.GetChild(2).Find("PlayBtn").GetComponent<Button>().interactable);

            // The second row's button, pressed as Session.Click presses (the rows share one name).
            UnityEngine.EventSystems.EventSystem.current.Click(rows.GetChild(1).Find("PlayBtn").gameObject);
            session.Wait(1);

            string track = rows.GetChild(1).Find("Name").GetComponent<Text>().text;
            Assert.Equal(track, GameRun.Model<MusicBoxModel>(ModelFlag.MusicBox).CurrentBGM);
            Assert.True(rows.GetChild(0).Find("PlayBtn").GetComponent<Button>().interactable);
            // Only the playing row shows progress: row 0's bar is hidden and row 1's has filled a
            // little after one second.
            Assert.False(rows.GetChild(0).Find("Progress").gameObject.activeSelf);
            Assert.True(rows.GetChild(1).Find("Progress").GetComponent<Image>().fillAmount > 0);
            // Saved explicitly before quitting; after the restart the second track must still be
            // current.
            GameRun.Save(dir);
            session.Quit();
            GameRun.Start(dir);
            Assert.Equal(track, GameRun.Model<MusicBoxModel>(ModelFlag.MusicBox).CurrentBGM);
        }

        [Fact]
        public void FillingAllFacilitiesPassesOverTheStorehouseAndTruckStation()
        {
            var session = GameRun.StartSaved(out _);
            // The F002 is built at 10,10; the production data is then looked up by its save data.
            var field = GameRun.Build(session, "F002", 10, 10);
            OpenCheats(session);

            session.Click(Cheats + "FullAllFacilityMat");

            // Three batches of water went in and the first one started at once; no error unfolded the error log.
            var production = GameRun.Model<ProductionModel>(ModelFlag.Production).GetAllProductionDatas()[field];
            Assert.True(production.IsUnderProduction);
            Assert.Equal(2, production.ContainMats["I001"]);
            // An error would open the error log, so an inactive log root means the cheat ran
            // without errors.
            Assert.False(Engine.FindByPath("UIManager/OutGame/ErrorLogUI(Clone)/Root").activeSelf);
        }

        [Fact]
        public void ALevelReachedAfterARowWithoutRewardsStillShowsTheLevelUpNotice()
        {
            var session = GameRun.StartSaved(out _);
            // The first row as a table without its reward columns loads: no reward arrays.
            DataManager.Instance.GetFarmLevel(0).rewardType = null;
            // Both reward arrays are nulled on the already loaded row 0 before levelling up from
            // it.
            DataManager.Instance.GetFarmLevel(0).rewardNumber = null;
            OpenCheats(session);

            session.Click(Cheats + "LevelUp");

            Assert.True(GameRun.Showing("FarmLevelUpUI"));
            // The notice shows the new level, 2.
            Assert.Equal("2", GameRun.TextAt("UIManager/Tips/FarmLevelUpUI(Clone)/Bg/CurrentLevelHint"));
        }

        private static bool RegionTwoTreeShown()
        {
            // Looks for any decoration sprite at that exact position; Unity's Vector3 equality
            // tolerates tiny float error.
            return System.Array.Exists(Engine.FindByPath("EnvironmentManager/Decoration").GetComponentsInChildren<SpriteRenderer>(),
                decoration => decoration.transform.position == new Vector3(6.4f, 0, 25.6f));
        }

        [Fact]
        public void TheNextRegionUnlockedByTheCheatOpensItsCellsPlacesItsBuildingsAndStays()
        {
            var session = GameRun.StartSaved(out string dir);
            // Cell index 3 + 3 × 28 = 87, which must not be buildable before the unlock.
            int regionCell = 3 + 3 * 28;
            Assert.False(GameRun.Model<EnvironmentModel>(ModelFlag.Environment).MapSave.IsBlockBuildable(regionCell));
            Assert.True(RegionTwoTreeShown());
            OpenCheats(session);

            session.Click(Cheats + "UnlockNextRegion");

            var mapSave = GameRun.Model<EnvironmentModel>(ModelFlag.Environment).MapSave;
            // Region index 2 becomes the highest unlocked, cell 87 becomes buildable, an F001
            // appears at 2,5 and the tree is removed.
            Assert.Equal(2, mapSave.UnlockMaxRegionIndex);
            Assert.True(mapSave.IsBlockBuildable(regionCell));
            Assert.NotNull(Singleton<EnvironmentManager>.Instance.GetBuildingCtrl("F001", new Vector2Int(2, 5)));
            Assert.False(RegionTwoTreeShown());
            session.Quit();
            // Restarting without an explicit save must keep the region, the building and the
            // missing tree.
            session = GameRun.Start(dir);
            Assert.Equal(2, GameRun.Model<EnvironmentModel>(ModelFlag.Environment).MapSave.UnlockMaxRegionIndex);
            Assert.NotNull(Singleton<EnvironmentManager>.Instance.GetBuildingCtrl("F001", new Vector2Int(2, 5)));
            Assert.False(RegionTwoTreeShown());
        }

        [Fact]
        public void ALampAddedAfterAnUnlockRecycledATreeGetsItsScript()
        {
            var session = GameRun.StartSaved(out _);
            OpenCheats(session);
            session.Click(Cheats + "UnlockNextRegion");

            Singleton<EnvironmentManager>.Instance.AddDecoration(new DecorationData("路灯", Vector3.zero) { ExtraScripts = "RoadLight" });
            // Two RoadLight components are expected: the lamp just added and one already in the
            // scene.
            Assert.Equal(2, Object.FindObjectsOfType<RoadLight>().Length);
        }

        [Fact]
        public void EveryCatalogueTabListsItsRowsAfterUnlockingAllFacilities()
        {
            var session = GameRun.StartSaved(out _);
            OpenCheats(session);
            session.Click(Cheats + "UnlockAllFacility");
            session.Click("UIManager/OutGame/CheatUI(Clone)/OpenCloseBtn");
            session.Click("UIManager/Background/MainBottomUI(Clone)/BuildingPanel");

            // Each catalogue tab must list at least one building after the unlock cheat, and the
            // error log must stay closed.
            foreach (string tab in new[] { "RawMatBtn", "ProductionBtn", "FunctionalBtn" })
            {
                session.Click("UIManager/Normal/CreateBuildingUI(Clone)/Bg/BuildingType/" + tab);
                Assert.NotEmpty(Engine.FindByPath("UIManager/Normal/CreateBuildingUI(Clone)/Bg/BuildingList/Mask/Content").GetComponentsInChildren<SingleBuildingInfoCtrl>());
            }
            Assert.False(Engine.FindByPath("UIManager/OutGame/ErrorLogUI(Clone)/Root").activeSelf);
        }
    }
}
