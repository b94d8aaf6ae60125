/*
 * Keeps the names of the unlocked background tracks and the one currently selected. A fresh start
 * unlocks every MusicBoxData entry whose DiamondNeed is 0 and selects a fixed default name.
 * Loading takes both values from the Save.
 */
using System;
using System.Collections.Generic;
using Framework.Core;
using Framework;
using Data;

public class MusicBoxModel : ModelBase
{
    public override ModelFlag ModelFlag { get { return ModelFlag.MusicBox; } }

    #region 数据属性
    public List<string> AllUnlockedBGMs { get; private set; }
    public string CurrentBGM { get; private set; }
    #endregion

    public MusicBoxModel() 
    {
        Dictionary<string, MusicBoxData> dict = DataManager.Instance.AllMusicBoxDatas;


        AllUnlockedBGMs = new List<string>();
        foreach (var item in dict)
        {
            if (item.Value.DiamondNeed == 0)
            {
                AllUnlockedBGMs.Add(item.Key);
            }
        }

        CurrentBGM = "工作兔";
    }

    public MusicBoxModel(Save save)
    {
        //准备数据引用
        MusicBoxDataSave musicBoxSave = save.MusicBoxDataSave;

        // Assigns the saved list by reference, so later AddUnlockedBGM calls change that same list
        // object.
        AllUnlockedBGMs = musicBoxSave.AllUnlockedMusicBoxs;
        CurrentBGM = musicBoxSave.CurrentMusicBox;
    }

    public bool IsMusicUnlocked(string musicName)
    {
        return AllUnlockedBGMs.Contains(musicName);
    }

    public void SwitchBGM(string bgmName)
    {
        // The name is stored as given, without checking it against the unlocked list.
        CurrentBGM = bgmName;
    }

    public void AddUnlockedBGM(string bgmName)
    {
        // Appends without checking for duplicates, so unlocking the same name twice stores it
        // twice.
        AllUnlockedBGMs.Add(bgmName);
    }

}
