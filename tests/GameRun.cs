using System.IO;
using System.Threading;
using Data;
using Framework;
using Framework.Core;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the game as the host does, on a data folder of its own.
    /// </summary>
    internal static class GameRun
    {
        public const float LoadingSeconds = 5f;

        public static string NewDataFolder()
        {
            Debug.WriteToConsole = false;
            return Directory.CreateTempSubdirectory("farm").FullName;
        }

        /// <summary>
        /// The boot scene on that folder, run until the loading screen is gone.
        /// </summary>
        public static Session Start(string dataFolder)
        {
            var session = Session.StartGame(dataFolder);
            var errors = new System.Text.StringBuilder();
            Application.logMessageReceived += (message, stackTrace, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                {
                    errors.AppendLine(message).AppendLine(stackTrace);
                }
            };
            session.Wait(LoadingSeconds);
            // Loaded: the guide has begun (a new game) or the flow chart is shown (a saved one), with nothing logged
            // as an error on the way.
            Assert.True(errors.Length == 0 && (Showing("GuideClickHintUI") || Showing("FarmFlowChartUI")), "not loaded: " + errors);
            return session;
        }

        /// <summary>
        /// A game whose folder already holds a save: a new game in which, as the guide does, the bottom bar is shown
        /// and the storehouse (17,9) and the truck station (13,6) are built, and any other buildings given, saved by
        /// GameSave and started again. It starts on the main screen, past the guide.
        /// </summary>
        public static Session StartSaved(out string dataFolder, params (string Code, int X, int Y)[] buildings)
        {
            dataFolder = NewDataFolder();
            var first = Start(dataFolder);
            SingletonDontDestroy<UIManager>.Instance.ShowView<MainBottomUI>("MainBottomUI", "Background");
            Build(first, "F206", 17, 9);
            Build(first, "F201", 13, 6);
            foreach (var building in buildings)
            {
                Build(first, building.Code, building.X, building.Y);
            }
            Save(dataFolder);
            first.Quit();
            return Start(dataFolder);
        }

        /// <summary>
        /// What the placement's confirm button does on a legal cell (the cells are taken and construction starts); then
        /// the construction time passes.
        /// </summary>
        public static BuildingPlaceSaveData Build(Session session, string code, int x, int y)
        {
            StartConstruction(code, x, y);
            session.Wait(DataManager.Instance.GetFacilityBuildData(code, 0).BuildTimeCost + 0.5f);
            return Model<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildingData(new Vector2Int(x, y));
        }

        /// <summary>
        /// What the placement's confirm button does on a legal cell: the cells are taken and construction starts.
        /// </summary>
        public static void StartConstruction(string code, int x, int y)
        {
            var data = DataManager.Instance.GetBuildingData(code);
            var environment = Model<EnvironmentModel>(ModelFlag.Environment);
            var refPos = new Vector2Int(x, y);
            Assert.True(environment.IsBuildingSatisfiedPlaceRule(refPos, data.PlaceData));
            environment.AddBuildingOccupiedBlock(refPos, data);
            CALRENOFrame.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).StartBuildConstruct(data, refPos);
        }

        public static T Model<T>(ModelFlag flag) where T : ModelBase
        {
            return CALRENOFrame.Instance.Model.GetModel<T>(flag);
        }

        public static bool Showing(string view)
        {
            return SingletonDontDestroy<UIManager>.Instance.IsUIShowing(view);
        }

        public static string TextAt(string path)
        {
            return Engine.FindByPath(path).GetComponent<Text>().text;
        }

        /// <summary>
        /// A tap on the middle of the building's collider, where NormalStatus's raycast finds it, after a drag that
        /// brings it to the middle of the screen.
        /// </summary>
        public static void TapBuilding(Session session, string code)
        {
            var environment = Model<EnvironmentModel>(ModelFlag.Environment);
            var building = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(code, environment.GetBuildingRefPos(environment.GetTargetBuildData(code)[0]));
            Vector3 point = Camera.main.WorldToScreenPoint(building.transform.TransformPoint(building.BoxCollider.center));
            session.Drag(540, 960, 1080 - point.x, 1920 - point.y);
            point = Camera.main.WorldToScreenPoint(building.transform.TransformPoint(building.BoxCollider.center));
            session.Tap(point.x, point.y);
            session.Wait(0.5f);
        }

        /// <summary>
        /// What the layout screen does to put the building at that cell away: the layout button, a tap on the
        /// building, RecycleBtn, then CompleteBtn.
        /// </summary>
        public static void RecycleInLayoutEditing(Session session, string code, int x, int y)
        {
            session.Click("UIManager/Background/MainBottomUI(Clone)/ChangeBuildingLayout");
            var building = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(code, new Vector2Int(x, y));
            Vector3 point = Camera.main.WorldToScreenPoint(building.transform.TransformPoint(building.BoxCollider.center));
            session.Tap(point.x, point.y);
            session.Click("UIManager/Normal/EditLayoutUI(Clone)/RecycleBtn");
            session.Click("UIManager/Normal/EditLayoutUI(Clone)/CompleteBtn");
        }

        /// <summary>
        /// GameSave.SaveGame, waited for.
        /// </summary>
        public static string Save(string dataFolder)
        {
            File.Delete(Path.Combine(dataFolder, GameSave.GameSaveName));
            GameSave.SaveGame();
            return ReadSave(dataFolder);
        }

        /// <summary>
        /// The save file once it is there (GameSave writes it on a worker thread), or null after ten seconds.
        /// </summary>
        public static string ReadSave(string dataFolder)
        {
            string path = Path.Combine(dataFolder, GameSave.GameSaveName);
            for (int waited = 0; !File.Exists(path); waited += 10)
            {
                if (waited > 10000)
                {
                    return null;
                }
                Thread.Sleep(10);
            }
            lock (GameSave.SaveLock)
            {
                return File.ReadAllText(path);
            }
        }
    }
}
