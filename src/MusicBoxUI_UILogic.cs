/*
 * Lists every music box from the data tables as reused SingleMusicCtrl entries keyed by music
 * name. Each entry is marked as unlocked or locked and as the current BGM or not. Show rebuilds
 * the list from scratch and Hide returns every entry to the pool, so the dictionary holds entries
 * only while the view is open. SwitchMusic moves the playing mark between two entries by name.
 */
using Framework;
using Framework.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicBoxUI_UILogic : UILogic
{
    private Queue<SingleMusicCtrl> allMusicCtrlPool = new Queue<SingleMusicCtrl>();
    private Dictionary<string, SingleMusicCtrl> allShowingMusicCtrls = new Dictionary<string, SingleMusicCtrl>();
    private Transform boxRoot;

    public override void InitUI()
    {
        var tran = parentUIView.transform;
        boxRoot = tran.Find("Bg/Mask/Content");
    }

    public override void Show()
    {
        LoadAllMusicBox();
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        RecycleAllMusicCtrl();
        parentUIView.gameObject.SetActive(false);
    }

    public void SwitchMusic(string preMusicName, string currentMusicName)
    {
        // Both names must be keys in the showing dictionary, which only holds entries between Show
        // and Hide; a missing key makes the indexer throw.
        allShowingMusicCtrls[preMusicName].StopPlayThisMusic();
        allShowingMusicCtrls[currentMusicName].StartPlayThisMusic();
    }

    private void LoadAllMusicBox()
    {
        var datas = DataManager.Instance.AllMusicBoxDatas;
        var musicBoxModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<MusicBoxModel>(ModelFlag.MusicBox);

        foreach (var info in datas)
        {
            var ctrl = GetMusicCtrl();
            ctrl.LoadMusicBox(info.Value, musicBoxModel.IsMusicUnlocked(info.Key), musicBoxModel.CurrentBGM == info.Key);
            // The sibling index is the count before the Add, so on-screen order follows the order
            // the data is enumerated, even for reused controls.
            ctrl.transform.SetSiblingIndex(allShowingMusicCtrls.Count);
            allShowingMusicCtrls.Add(info.Key, ctrl);
        }
    }

    private SingleMusicCtrl GetMusicCtrl()
    {
        if (allMusicCtrlPool.Count > 0)
        {
            var ctrl = allMusicCtrlPool.Dequeue();
            ctrl.gameObject.SetActive(true);
            return ctrl;
        }
        else
        {
            // New instances go under the scroll content root and are kept in the pool after Hide,
            // never destroyed.
            return SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("SingleMusicCtrl", "Prefabs/UIPart", boxRoot).GetComponent<SingleMusicCtrl>();
        }
    }

    private void RecycleAllMusicCtrl()
    {
        if (allShowingMusicCtrls.Count > 0)
        {
            foreach (var item in allShowingMusicCtrls)
            {
                item.Value.gameObject.SetActive(false);
                // The dictionary is cleared only after the loop, because changing it inside the
                // foreach would break the enumeration.
                allMusicCtrlPool.Enqueue(item.Value);
            }
            allShowingMusicCtrls.Clear();
        }
    }
}
