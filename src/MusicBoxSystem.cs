/*
 * Keeps the current background track in MusicBoxModel, with a MusicBoxView alongside it, and plays
 * that track through AudioManager. Both are registered with the framework when the system is
 * built, either fresh or from a save.
 */
using Data;
using Framework;
using Framework.Core;

public class MusicBoxSystem : SystemBase
{
    private MusicBoxView _musicBoxView;
    private MusicBoxModel _musicBoxModel;
    public override SystemFlag SystemFlag => SystemFlag.MusicBox;

    public MusicBoxSystem()
    {
        _musicBoxModel = new MusicBoxModel();
        _musicBoxView = new MusicBoxView();
        CALRENOFrame.Instance.Model.RegistModel(_musicBoxModel);
        CALRENOFrame.Instance.View.RegistView(_musicBoxView);
    }
    public MusicBoxSystem(Save save)
    {
        _musicBoxModel = new MusicBoxModel(save);
        _musicBoxView = new MusicBoxView();
        CALRENOFrame.Instance.Model.RegistModel(_musicBoxModel);
        CALRENOFrame.Instance.View.RegistView(_musicBoxView);
    }
    protected override void OnUpdate(float deltaTime)
    {
    }

    protected override void OnStartSystem()
    {

    }

    protected override void OnStopSystem()
    {

    }

    public void StartMusicOnStart()
    {
        AudioManager.Instance.PlayMusic(_musicBoxModel.CurrentBGM);
    }
    public void SwitchBgm(string bgmName)
    {
        // The old name is taken before the model changes so the view can get both the old and the
        // new track. The old track is stopped before the model switches, because afterwards
        // CurrentBGM already names the new one.
        string preBgmName = _musicBoxModel.CurrentBGM;
        AudioManager.Instance.StopMusic(_musicBoxModel.CurrentBGM);
        _musicBoxModel.SwitchBGM(bgmName);
        _musicBoxView.SwitchBGM(preBgmName, bgmName);
        AudioManager.Instance.PlayMusic(_musicBoxModel.CurrentBGM);
    }
}
