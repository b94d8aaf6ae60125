/*
 * Runs the main screen's bottom bar. Four buttons open the building, formula upgrade and mission
 * views or start layout editing. Show/hide methods and two exposed buttons let other code change
 * the bar. Opening the building or formula view hides this bar by its view name and asks the top
 * bar to hide its other view. Opening the mission view only hides this bar. Show refreshes the
 * new-building hint from the player model before activating the bar.
 */
using Framework;
using Framework.Core;
using UnityEngine;
using UnityEngine.UI;

public class MainBottomUI_UILogic : UILogic
{
    private Button buildingPanelBtn;
    public Button BuildingPanelBtn { get => buildingPanelBtn; }
    private Button layoutBtn;
    private Button formulaUpgradeBtn;
    public Button FormulaUpgradeBtn { get => formulaUpgradeBtn; }
    private GameObject newBuildHintObj;
    private Button missionBtn;

    public override void InitUI()
    {
        var tran = parentUIView.transform;
        buildingPanelBtn = tran.Find("BuildingPanel").GetComponent<Button>();
        buildingPanelBtn.onClick.AddListener(OnClickBuildingPanel);

        formulaUpgradeBtn = tran.Find("FormulaPanel").GetComponent<Button>();
        formulaUpgradeBtn.onClick.AddListener(OnClickFormulaPanel);

        layoutBtn = tran.Find("ChangeBuildingLayout").GetComponent<Button>();
        layoutBtn.onClick.AddListener(OnClickChangeBuildingLayout);

        missionBtn = tran.Find("MissionBtn").GetComponent<Button>();
        missionBtn.onClick.AddListener(OnClickMissionBtn);

        // The hint sits under the BuildingPanel button, so hiding that button in Unity also hides
        // the hint.
        newBuildHintObj = tran.Find("BuildingPanel/Hint").gameObject;
    }

    public override void Show()
    {
        // Recomputed on every Show, so ShowNewBuildingHint and HideNewBuildingHint only last until
        // the next Show.
        newBuildHintObj.SetActive(SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).IsAnyNewBuilding());
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    private void OnClickBuildingPanel()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");

        SingletonDontDestroy<UIManager>.Instance.ShowView<CreateBuildingUI>("CreateBuildingUI");

        // The view is hidden by its name string, which has to match the name this bar is
        // registered under.
        SingletonDontDestroy<UIManager>.Instance.HideView("MainBottomUI");

        var topUI = SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI");
        // The null check lets this path run even if the top bar view is not found.
        topUI?.HideOtherView();
    }

    private void OnClickFormulaPanel()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");

        SingletonDontDestroy<UIManager>.Instance.ShowView<FormulaUpgradeUI>("FormulaUpgradeUI");
        SingletonDontDestroy<UIManager>.Instance.HideView("MainBottomUI");
        // This path calls HideOtherView with no null check, so it expects the MainTopUI view to
        // exist.
        SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI").HideOtherView();
    }

    private void OnClickChangeBuildingLayout()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        // Layout editing starts without hiding this bar or any other view.
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).StartEditLayout();
    }

    /// <summary>
    /// Exposed alongside the show/hide methods below, so other code can reach the mission button
    /// directly.
    /// </summary>
    public Button MissionBtn { get => missionBtn; }
    public void ShowMissionBtn()
    {
        missionBtn.gameObject.SetActive(true);
    }

    public void HideMissionBtn()
    {
        missionBtn.gameObject.SetActive(false);
    }

    private void OnClickMissionBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        // This bar is hidden before the mission view is shown, the reverse of the order used by
        // the building button.
        SingletonDontDestroy<UIManager>.Instance.HideView("MainBottomUI");
        SingletonDontDestroy<UIManager>.Instance.ShowView<MissionUI>("MissionUI");
    }

    public void ShowLayoutBtn()
    {
        layoutBtn.gameObject.SetActive(true);
    }

    public void HideLayoutBtn()
    {
        layoutBtn.gameObject.SetActive(false);
    }

    public void ShowFormulaUpgradeBtn()
    {
        formulaUpgradeBtn.gameObject.SetActive(true);
    }

    public void HideFormulaUpgradeBtn()
    {
        formulaUpgradeBtn.gameObject.SetActive(false);
    }

    public void ShowNewBuildingHint()
    {
        newBuildHintObj.SetActive(true);
    }

    public void HideNewBuildingHint()
    {
        newBuildHintObj.SetActive(false);
    }
}
