/*
 * Binds the settings panel's music and sound sliders to SettingManager and, when the debugger
 * allows cheat UI, offers toggles that open or close the error log and cheat views. InitUI finds
 * the controls by child path and wires their listeners once. Show pulls current values into the
 * controls without firing those listeners, and Hide saves the config.
 */
using Framework;
using Framework.Debugger;
using UnityEngine;
using UnityEngine.UI;

public class SettingUI_UILogic : Framework.UILogic
{
    private Slider musicVolumeSlider;
    private Slider soundVolumeSlider;

    private Transform cheatPanel;
    private Toggle logToggle;
    private Toggle cheatToggle;

    public override void InitUI()
    {
        Transform root = parentUIView.transform;

        // Transform.Find returns null for a missing path, so GetComponent here throws if the
        // prefab layout changes.
        musicVolumeSlider = root.Find("Bg/MusicVolume").GetComponent<Slider>();
        musicVolumeSlider.onValueChanged.AddListener(OnMusicSliderValueChanged);

        soundVolumeSlider = root.Find("Bg/SoundVolume").GetComponent<Slider>();
        soundVolumeSlider.onValueChanged.AddListener(OnSoundSliderValueChanged);

        InitCheatSetting(root);
    }

    public override void Show()
    {
        SetSettingInfo();
        OnShow_CheatSetting();
        parentUIView.gameObject.SetActive(true);
    }
    public override void Hide()
    {
        // Slider changes go straight to SettingManager while the panel is open; closing is where
        // the config gets saved.
        SettingManager.Instance.SaveSettingConfig();

        parentUIView.gameObject.SetActive(false);
    }

    private void SetSettingInfo()
    {
        // SetValueWithoutNotify keeps the listeners from firing, so refreshing the sliders on Show
        // does not write the same values back to SettingManager.
        musicVolumeSlider.SetValueWithoutNotify(SettingManager.Instance.CurrentConfig.MusicVolumn);
        soundVolumeSlider.SetValueWithoutNotify(SettingManager.Instance.CurrentConfig.SoundVolumn);
    }

    private void OnMusicSliderValueChanged(float value)
    {
        SettingManager.Instance.SetMusicVolumn(value);
    }
    private void OnSoundSliderValueChanged(float value)
    {
        SettingManager.Instance.SetSoundVolumn(value);
    }

    private void InitCheatSetting(Transform root)
    {
        cheatPanel = root.Find("CheatSetting");
        logToggle = cheatPanel.Find("LogToggle").GetComponent<Toggle>();
        logToggle.onValueChanged.AddListener(OnLogToggleValueChanged);
        cheatToggle = cheatPanel.Find("CheatToggle").GetComponent<Toggle>();
        cheatToggle.onValueChanged.AddListener(OnCheatValueChanged);
    }

    private void OnShow_CheatSetting()
    {
        // The toggles mirror whether the error log and cheat views are currently showing, set
        // without notify so the refresh itself opens or closes no view.
        if (DebuggerManager.Instance.Debugger.IsShowCheatUI)
        {
            cheatPanel.gameObject.SetActive_Check(true);

            logToggle.SetIsOnWithoutNotify(UIManager.Instance.IsUIShowing("ErrorLogUI"));
            cheatToggle.SetIsOnWithoutNotify(UIManager.Instance.IsUIShowing("CheatUI"));
        }
        else
        {
            cheatPanel.gameObject.SetActive_Check(false);
        }
    }

    private void OnLogToggleValueChanged(bool value)
    {
        // Turning a toggle on opens its view and turning it off hides it, so the toggle and the
        // view stay in step.
        if (value)
        {
            UIManager.Instance.ShowView<ErrorLogUI>("ErrorLogUI", "OutGame");
        }
        else
        {
            UIManager.Instance.HideView("ErrorLogUI");
        }
    }
    private void OnCheatValueChanged(bool value)
    {
        if (value)
        {
            UIManager.Instance.ShowView<CheatUI>("CheatUI", "OutGame");
        }
        else
        {
            UIManager.Instance.HideView("CheatUI");
        }
    }
}
