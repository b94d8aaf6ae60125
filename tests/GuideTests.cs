using System.IO;
using Framework;
using Framework.Core;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tutorial of a new game, played as a player does: dialogues dismissed, and the buttons the guide points
    /// at pressed through its click overlay.
    /// </summary>
    public class GuideTests
    {
        private const string Dialogue = "UIManager/GuideHint/GuideDialogueUI(Clone)";
        private const string Overlay = "UIManager/GuideHint/GuideClickHintUI(Clone)";
        private const string ClickHint = Overlay + "/ClickHint";
        private const string Catalogue = "UIManager/Normal/CreateBuildingUI(Clone)/Bg/BuildingType/";
        private const string Confirm = "WorldUIManager/BuildingEditUI(Clone)/ConfirmBtn";

        private static GuideSystem Guide => CALRENOFrame.Instance.System.GetSystem<GuideSystem>(SystemFlag.Guide);

        /// <summary>
        /// The dialogue shown now, dismissed.
        /// </summary>
        private static void Next(Session session, float wait = 1)
        {
            session.Click(Dialogue);
            session.Wait(wait);
        }

        private static void PressHint(Session session)
        {
            session.Click(ClickHint);
            session.Wait(1);
        }

        /// <summary>
        /// The catalogue's build button of that building (its rows share one name, so it is found by its code),
        /// pressed as Session.Click presses, then the placement confirmed where the building was put.
        /// </summary>
        private static void Build(Session session, string tab, string code)
        {
            session.Click("UIManager/Background/MainBottomUI(Clone)/BuildingPanel");
            session.Wait(1);
            session.Click(Catalogue + tab);
            var button = SingletonDontDestroy<UIManager>.Instance.GetView<CreateBuildingUI>("CreateBuildingUI").GetBuildBtn(code);
            EventSystem.current.Click(button.gameObject);
            session.Wait(1);
            session.Click(Confirm);
            session.Wait(1);
        }

        /// <summary>
        /// From the first dialogue to the guide's pause after the first mission's reward: storehouse and truck
        /// station built where the guide places them, the flow chart seen, the reward claimed.
        /// </summary>
        private static void PlayOpening(Session session)
        {
            Next(session);
            Next(session, 3);
            Next(session);
            PressHint(session);
            PressHint(session);
            PressHint(session);
            Next(session, 4);
            Next(session);
            PressHint(session);
            PressHint(session);
            PressHint(session);
            Next(session);
            Next(session);
            Next(session);
            session.Click("UIManager/GuideHint/FarmFlowChartUI(Clone)/Panel");
            session.Wait(1);
            Next(session);
            PressHint(session);
            PressHint(session);
            session.Click("UIManager/Normal/MissionUI(Clone)");
        }

        [Fact]
        public void TutorialPlayedToItsEndSavesTheGameWhichThenStartsPastTheGuide()
        {
            string dir = GameRun.NewDataFolder();
            var session = GameRun.Start(dir);
            session.Wait(1);
            PlayOpening(session);
            Assert.NotNull(EnvironmentManager.Instance.GetBuildingCtrl("F206", new Vector2Int(17, 9)));
            Assert.NotNull(EnvironmentManager.Instance.GetBuildingCtrl("F201", new Vector2Int(13, 6)));

            Build(session, "RawMatBtn", "F002");
            Build(session, "RawMatBtn", "F100");
            Assert.True(GameRun.Showing("GuideDialogueUI"));
            Next(session);
            Build(session, "ProductionBtn", "F103");
            // A second bakery started meanwhile (the cheat panel grants one) does not queue the guide's last stage again.
            GameRun.StartConstruction("F103", 5, 3);
            Next(session);
            // The guide holds the bakery's construction until its speed-up is confirmed.
            var timer = Singleton<WorldUIManager>.Instance.GetBuildTimeUI("F103").transform.Find("TimeText").GetComponent<Text>();
            string timeLeft = timer.text;
            session.Wait(5);
            Assert.Equal(timeLeft, timer.text);
            PressHint(session);
            PressHint(session);
            session.Click("UIManager/Tips/FarmLevelUpUI(Clone)/Bg/GainFacilityBtn");
            session.Wait(1);
            Next(session);
            Next(session);
            PressHint(session);
            PressHint(session);
            Assert.False(File.Exists(Path.Combine(dir, GameSave.GameSaveName)));
            Next(session);

            Assert.False(Guide.isSystemRunning);
            Assert.False(GameRun.Showing("GuideClickHintUI"));
            Assert.Contains("SettingBtn", session.Tree("UIManager/Tips/MainTopUI(Clone)"));
            Assert.NotNull(GameRun.ReadSave(dir));
            session.Quit();
            GameRun.Start(dir);
            Assert.False(Guide.isSystemRunning);
            Assert.False(GameRun.Showing("GuideDialogueUI"));
            Assert.True(GameRun.Showing("MainTopUI"));
            Assert.Equal(2, CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).CurrentLevel);
        }

        [Fact]
        public void GuideOverlayPassesOnlyClicksInsideTheButtonItPointsAt()
        {
            var session = GameRun.Start(GameRun.NewDataFolder());
            session.Wait(1);
            Next(session);
            Next(session, 3);
            Next(session);

            session.Click(Overlay);
            session.Wait(1);
            Assert.False(GameRun.Showing("CreateBuildingUI"));
            session.Click(ClickHint);
            Assert.True(GameRun.Showing("CreateBuildingUI"));
        }
    }
}
