/*
 * Drives the game from its boot scene through GameRun and checks what each start leaves behind:
 * the screens shown, the buildings placed, the player's coins, offline income, and the save file
 * in the run's data folder. Most tests change state in a first session, then save or quit. A
 * second Start on the same folder then shows whether that state was loaded. State is read back
 * through CALRENOFrame's systems and models, through the singleton UI and environment managers,
 * and as text found by scene paths.
 */
using System.IO;
using System.Numerics;
using Framework;
using Framework.Core;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's start, from the host's boot scene: a new game, and a game whose folder holds a save.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void NewGameShowsTheWorldAndTheGuidesFirstStep()
        {
            string dir = GameRun.NewDataFolder();
            var session = GameRun.Start(dir);
            // The new-game checks run after one second of play.
            session.Wait(1);

            var ui = SingletonDontDestroy<UIManager>.Instance;
            Assert.False(ui.IsUIShowing("LoadingUI"));
            Assert.False(ui.IsUIShowing("MainTopUI"));
            Assert.IsType<WaterSource>(EnvironmentManager.Instance.GetBuildingCtrl("F001", new UnityEngine.Vector2Int(8, 11)));
            Assert.Equal(LocalizationManager.Instance.GetLocalization("GUIDETIPS_1"),
                GameRun.TextAt("UIManager/GuideHint/GuideDialogueUI(Clone)/Bg/Hint"));
            // A fresh game writes no save file at the start, so the folder still has none.
            Assert.False(File.Exists(Path.Combine(dir, GameSave.GameSaveName)));
        }

        [Fact]
        public void SaveOfOneRunIsLoadedByTheNextAndKeptByTheAutosave()
        {
            var first = GameRun.StartSaved(out string dir);
            // The coins are added through PlayerSystem and then saved explicitly, so the second
            // start must show them in the top bar.
            CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCoin(new BigInteger(1234), "test", false);
            GameRun.Save(dir);
            first.Quit();

            var second = GameRun.Start(dir);

            Assert.True(SingletonDontDestroy<UIManager>.Instance.IsUIShowing("MainTopUI"));
            Assert.Equal("1.73K", GameRun.TextAt("UIManager/Tips/MainTopUI(Clone)/PlayerInfoPanel/Bottom/Coin/Text"));
            Assert.Equal("1", GameRun.TextAt("UIManager/Tips/MainTopUI(Clone)/Level/Level"));
            Assert.NotNull(EnvironmentManager.Instance.GetBuildingCtrl("F206", new UnityEngine.Vector2Int(17, 9)));
            // Deleting the loaded save means the final ReadSave can only succeed if the running
            // game writes a new save during the 31-second wait.
            File.Delete(Path.Combine(dir, GameSave.GameSaveName));
            second.Wait(31);
            Assert.NotNull(GameRun.ReadSave(dir));
        }

        [Fact]
        public void QuittingSavesTheGame()
        {
            var first = GameRun.StartSaved(out string dir);
            CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCoin(new BigInteger(1234), "test", false);
            // The total is read after the coins are added, and the quit below has no explicit
            // Save, so an equal total after restarting shows that quitting wrote it.
            BigInteger coins = GameRun.Model<PlayerModel>(ModelFlag.Player).Coin;
            first.Quit();

            GameRun.Start(dir);

            Assert.Equal(coins, GameRun.Model<PlayerModel>(ModelFlag.Player).Coin);
        }

        [Fact]
        public void OfflineIncomeIsPaidOnceForTheTimeAway()
        {
            // The extra ("F103", 14, 10) argument is the only difference from the test below,
            // which expects nothing paid for the same ten minutes.
            GameRun.StartSaved(out string dir, ("F103", 14, 10));
            var offline = GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome);
            // Moving LastOfflineDate ten minutes back before saving makes the next start see ten
            // minutes of time away.
            offline.LastOfflineDate = offline.LastOfflineDate.AddMinutes(-10);
            GameRun.Save(dir);

            var second = GameRun.Start(dir);
            Assert.True(GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome).OfflineIncomeAccu > 0);
            // Clicking the panel's button collects the income. The third start must then find no
            // accumulation and no panel, so the income is paid only once.
            second.Click("UIManager/Tips/OfflineResourceUI(Clone)/Bg/Btn");
            second.Quit();

            GameRun.Start(dir);
            Assert.Equal(0, GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome).OfflineIncomeAccu);
            Assert.False(GameRun.Showing("OfflineResourceUI"));
        }

        [Fact]
        public void TimeAwayWithoutAProductionFacilityPaysNothing()
        {
            GameRun.StartSaved(out string dir);
            var offline = GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome);
            offline.LastOfflineDate = offline.LastOfflineDate.AddMinutes(-10);
            GameRun.Save(dir);

            GameRun.Start(dir);
            Assert.Equal(0, GameRun.Model<OfflineIncomeModel>(ModelFlag.OfflineIncome).OfflineIncomeAccu);
        }

        [Fact]
        public void AConstructionDueDuringTheLoadingEndsAfterItWithTheBuildingPlacedOnce()
        {
            var first = GameRun.StartSaved(out string dir);
            GameRun.StartConstruction("F103", 14, 10);
            var construction = GameRun.Model<BuildModel>(ModelFlag.Build).AllUnderConstructionBuilding[0];
            // Leaving half a second of build time makes the construction fall due while the next
            // start is still loading.
            construction.PassBuildTime = construction.TotalBuildTime - 0.5f;
            first.Quit();

            GameRun.Start(dir);

            Assert.Empty(GameRun.Model<BuildModel>(ModelFlag.Build).AllUnderConstructionBuilding);
            // Single rejects both a missing entry and a duplicate entry for F103.
            Assert.Single(GameRun.Model<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F103"));
            Assert.IsType<BreadBakeryFacility>(EnvironmentManager.Instance.GetBuildingCtrl("F103", new Vector2Int(14, 10)));
        }
    }
}
