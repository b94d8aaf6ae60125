/*
 * Passes a background music switch, with the previous and current track names, to the MusicBoxUI
 * view.
 */
using Data;
using Framework;
using Framework.Core;
using UnityEngine;

public class MusicBoxView : ViewBase
{
    public override ViewFlag ViewFlag => ViewFlag.MusicBox;

    public void SwitchBGM(string preMusicName, string currentMusicName)
    {
        SingletonDontDestroy<UIManager>.Instance.GetView<MusicBoxUI>("MusicBoxUI").SwitchMusic(preMusicName, currentMusicName);
    }
}
