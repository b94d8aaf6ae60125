/*
 * Runs the game status machine, and StartGame drives startup. It loads the save, registers every
 * system fresh or from the save, enters the named start status, then runs LoadGame_IE. That
 * coroutine hotfixes resources, initializes SDKs and login, and loads the scene in stages while
 * advancing the loading bar. It then places rabbits, starts production and trucks, and finally
 * shows the main UI, missions, music, save counting, the guide and offline income. App pause and
 * quit are forwarded to listeners and save the game unless the guide is running.
 */
using System;
using System.Collections;
using Data;
using Framework.Core;
using Framework.FSM;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 游戏主体：游戏状态机（FSM.GameStatus）；开始游戏时读档、注册各系统并加载场景；
    /// 也是常驻的协程宿主，并转发应用的暂停和退出
    /// </summary>
    public class Game : SingletonDontDestroy<Game>, IFSM
    {
        /// <summary>
        /// Raised on quit before SaveOnLeave runs.
        /// </summary>
        public event Action AppQuitEvent;
        /// <summary>
        /// Receives true when the app goes to the background and false when it returns; raised
        /// before any save or SDK reporting.
        /// </summary>
        public event Action<bool> OnAppPauseEvent;

        private Status currentStatus;

        /// <summary>
        /// 本轮游戏的登录时间，用于上报单轮游戏时长
        /// </summary>
        private float loginTime;

        private void Update()
        {
            currentStatus?.Update(Time.deltaTime);
        }

        public void SwitchStatus(Status status, params object[] args)
        {
            currentStatus?.OnExit();
            currentStatus = status;
            currentStatus.OnEnter(args);
        }

        /// <summary>
        /// 没有存档即新游戏（引导开始）；有存档则各系统从存档构造。
        /// 注册顺序按构造时的依赖：生产、卡车的模型读环境模型，任务读环境、建造和玩家系统
        /// </summary>
        public void StartGame(string startStatusName)
        {
            // A null save means no save exists, so every system below gets its fresh-game
            // constructor and the guide is told there is no save.
            Save save = GameSave.LoadGame();
            var system = CALRENOFrame.Instance.System;

            system.RegistSystem(save == null ? new PlayerSystem() : new PlayerSystem(save));
            system.RegistSystem(save == null ? new EnvironmentSystem() : new EnvironmentSystem(save));
            system.RegistSystem(save == null ? new ProductionSystem() : new ProductionSystem(save));
            system.RegistSystem(save == null ? new TruckSystem() : new TruckSystem(save));
            // The rabbit, ad time, guide and editable FSM systems never take the save object.
            system.RegistSystem(new RabbitSystem());
            system.RegistSystem(save == null ? new DayNightSystem() : new DayNightSystem(save));
            system.RegistSystem(save == null ? new MusicBoxSystem() : new MusicBoxSystem(save));
            system.RegistSystem(new AdTimeSystem());
            system.RegistSystem(new GuideSystem(save != null));
            system.RegistSystem(save == null ? new OfflineIncomeSystem() : new OfflineIncomeSystem(save));
            system.RegistSystem(save == null ? new MissionSystem() : new MissionSystem(save));
            system.RegistSystem(new EditableFSMSystem());

            // The status is entered before loading starts, so it is already active while the
            // coroutine runs.
            SwitchStatus(Status.GetStatusInstance(startStatusName, this));
            StartCoroutine(LoadGame_IE());
        }

        /// <summary>
        /// 加载界面的进度随各步推进；场景（地块、装饰、建筑）加载完才能导航、放兔子和开始生产
        /// </summary>
        IEnumerator LoadGame_IE()
        {
            var loadingUILogic = (LoadingUI_UILogic)SingletonDontDestroy<UIManager>.Instance.GetView<LoadingUI>("LoadingUI").UILogic;
            var system = CALRENOFrame.Instance.System;
            var environmentSystem = system.GetSystem<EnvironmentSystem>(SystemFlag.Environment);
            var guideSystem = system.GetSystem<GuideSystem>(SystemFlag.Guide);
            //各系统注册即开始运行；建造计时等到存档里的建筑都在场景中运作后再继续，以免加载中完成的建造被重复放置
            system.PauseSystem(SystemFlag.Build);

            //资源热更新，失败（如没有服务器）只记录，游戏继续
            NetRequestResult hotfixResult = new NetRequestResult();
            yield return Resource.Instance.ResourceHotfix_IE(hotfixResult);
            if (hotfixResult.NetResult != NetResult.Success)
            {
                Debug.LogWarning("资源更新失败：" + hotfixResult.NetResult + " " + hotfixResult.Error);
            }
            SingletonDontDestroy<HotFix>.Instance.Init();
            // Polls once per frame, and loading does not continue until HotFix reports it is
            // initialized.
            while (!SingletonDontDestroy<HotFix>.Instance.IsInitialized)
            {
                yield return null;
            }
            // Progress steps through 0.1, 0.3, 0.45, 0.6, 0.75, 0.9 and 1 as stages finish; these
            // are display fractions only.
            loadingUILogic.SetProgress(0.1f);

            SDKManager.Instance.InitAllSDK();
            SDKManager.Instance.LastTimeGameStartTime();
            Login();

            //导航网格已在EnvironmentManager.Init中初始化（注册系统时）
            yield return environmentSystem.LoadAllBlocks();
            loadingUILogic.SetProgress(0.3f);
            yield return environmentSystem.LoadAllDecorations();
            //废墟只在引导中由引导清除，引导结束后不再生成
            if (guideSystem.isSystemRunning)
            {
                yield return environmentSystem.LoadAllRuinDecorations();
            }
            loadingUILogic.SetProgress(0.45f);
            yield return environmentSystem.LoadAllBuildings();
            loadingUILogic.SetProgress(0.6f);
            // Runs after LoadAllBuildings, so the day/night pass and the nav mesh rebuild cover
            // every loaded building.
            yield return environmentSystem.SetAllEnvironmentDayNight_IE();
            yield return environmentSystem.ReCalculateNavMesh_IE();
            loadingUILogic.SetProgress(0.75f);

            yield return system.GetSystem<RabbitSystem>(SystemFlag.Rabbit).AddRabbitOnStart();
            loadingUILogic.SetProgress(0.9f);
            system.GetSystem<ProductionSystem>(SystemFlag.Production).StartProductionOnStart();
            system.GetSystem<TruckSystem>(SystemFlag.Truck).TryLuanchTruckOnStart();
            // Resumed only after production and trucks have started from the saved state, which
            // matches the pause at the top.
            system.ResumeSystem(SystemFlag.Build);

            // MainCamera is only set once CameraController.Init has run.
            SingletonDontDestroy<UIManager>.Instance.SetUICamera(SingletonDontDestroy<CameraController>.Instance.MainCamera);
            //开始计算游戏时长（首次访问时创建）
            _ = Singleton<GameTime>.Instance;

            loadingUILogic.SetProgress(1f);
            //等进度条走完
            yield return new UnityEngine.WaitForSeconds(0.25f);
            SingletonDontDestroy<UIManager>.Instance.HideView("LoadingUI");

            //引导中由引导步骤显示主界面
            if (!guideSystem.isSystemRunning)
            {
                SingletonDontDestroy<UIManager>.Instance.ShowView<MainTopUI>("MainTopUI", "Tips");
                SingletonDontDestroy<UIManager>.Instance.ShowView<MainBottomUI>("MainBottomUI", "Background");
            }
            //任务按钮在主界面上，所以在显示主界面之后；引导开始时会开启第一个任务，所以在引导之前
            system.GetSystem<MissionSystem>(SystemFlag.Mission).StartAllMissionsOnStart();
            system.GetSystem<MusicBoxSystem>(SystemFlag.MusicBox).StartMusicOnStart();
            //引导会暂停自动存档，所以先开始计数
            Singleton<SaveCounter>.Instance.Init();
            guideSystem.StartGuideOnStart();
            system.GetSystem<OfflineIncomeSystem>(SystemFlag.OfflineIncome).TryCalculateOfflineIncome();
        }

        private void Login()
        {
            loginTime = Time.realtimeSinceStartup;
            SDKManager.Instance.RabbitLogin();
        }

        /// <summary>
        /// 进入后台记为登出（上报本轮时长）并存档，回到前台记为登录
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            OnAppPauseEvent?.Invoke(pauseStatus);
            // The save runs even when SDKs are not initialized; only the reporting below is
            // skipped.
            if (pauseStatus)
            {
                SaveOnLeave();
            }

            if (!SDKManager.Instance.IsInitialized)
            {
                return;
            }
            if (pauseStatus)
            {
                // Example: a login at 100 s and a pause at 820 s report (820 − 100) / 60 = 12
                // minutes, with the int cast dropping any remainder.
                SDKManager.Instance.RabbitSinglePlayTime((int)((Time.realtimeSinceStartup - loginTime) / 60));
                SDKManager.Instance.RabbitLogout();
            }
            else
            {
                // Returning to the foreground starts a new session: loginTime is reset and a login
                // is reported.
                Login();
            }
        }

        private void OnApplicationQuit()
        {
            AppQuitEvent?.Invoke();
            SaveOnLeave();
        }

        /// <summary>
        /// 离开游戏（进入后台、退出）时存档；与自动存档一样，游戏开始前和引导中不存
        /// </summary>
        private void SaveOnLeave()
        {
            var guideSystem = CALRENOFrame.Instance.System.GetSystem<GuideSystem>(SystemFlag.Guide);
            // The null check covers a pause or quit that happens before StartGame has registered
            // the guide system.
            if (guideSystem != null && !guideSystem.isSystemRunning)
            {
                GameSave.SaveGame();
            }
        }
    }
}
