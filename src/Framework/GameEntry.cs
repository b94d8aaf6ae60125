/*
 * Boots the game from a coroutine. Core managers initialize in a fixed order in the first frame.
 * After a one-frame wait, the resource index and game data load and the extra SDKs start. The game
 * itself starts only in the SDK init callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Framework
{
    public class GameEntry : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            StartCoroutine(Init_IE());
        }

        IEnumerator Init_IE()
        {
            Application.targetFrameRate = 60;
            SingletonDontDestroy<ResourceManager>.Instance.Init();
            SingletonDontDestroy<UIManager>.Instance.InitUIManager();
            Log.Instance.InitLogEmptyAction();
            GameSave.TryCreateCopyDirectory();
            SettingManager.Instance.Init();
            LocalizationManager.Instance.Init();
            SingletonDontDestroy<CameraController>.Instance.Init();
            SingletonDontDestroy<AudioManager>.Instance.Init();
            SingletonDontDestroy<TouchInput>.Instance.Init();

            yield return null;
            // This has to run before any bundle path is requested, because GetAssetBundlePath only
            // knows the names it reads here.
            Resource.Instance.ReadResourceInfo();
            DataManager.Instance.LoadGameDatas();

            SingletonDontDestroy<SDKManager>.Instance.InitExtraSDK();

            DalvabexSDKManager.InitSDK(() =>
            {
                SingletonDontDestroy<UIManager>.Instance.ShowView<LoadingUI>("LoadingUI", "Tips");
                SingletonDontDestroy<Game>.Instance.StartGame(SingletonDontDestroy<Debugger.DebuggerManager>.Instance.Debugger.StartStatus);

                // The ad manager is added only after SDK init completes, together with the game
                // start.
                gameObject.AddComponent<DalvabexAdManager>().Init();
            });
        }
    }
}
