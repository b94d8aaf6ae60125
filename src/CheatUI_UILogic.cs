/*
 * Debug panel that wires named child buttons, input fields, a toggle and a slider to direct calls
 * on game systems and models: adding coin, crystal and materials, unlocking facilities and
 * regions, finishing missions, levelling up, switching day and night and changing the time scale.
 * InitUI must run before Show or any click, because it finds the children and stores the Bg
 * transform that every input-reading handler searches. Show always starts collapsed. The
 * open/close button sits outside Bg, so it stays visible and toggles Bg through isOpen. Most
 * handlers reach services through the CALRENOFrame singleton on each click instead of caching
 * them.
 */
using System.Numerics;

using Framework.Core;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using System.Collections.Generic;
using Data;
using Framework;

public class CheatUI_UILogic : UILogic
{
    private Transform bgTrans;
    
    /// <summary>
    /// Mirrors whether Bg is active. OnClickOpenCloseBtn flips both together, and Show resets both
    /// to closed.
    /// </summary>
    private bool isOpen = false;
    
    public override void Show()
    {
        isOpen = false;
        bgTrans.gameObject.SetActive(false);
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    public override void InitUI()
    {
        var trans = parentUIView.transform;
        
        // Transform.Find returns null for a missing child, so a renamed object makes GetComponent
        // throw here and stops the wiring of every control after it.
        trans.Find("OpenCloseBtn").GetComponent<Button>().onClick.AddListener(OnClickOpenCloseBtn);

        bgTrans = trans.Find("Bg");

        bgTrans.Find("AddCoinBtn").GetComponent<Button>().onClick.AddListener(OnClickAddCoinBtn);
        bgTrans.Find("AddCrystal").GetComponent<Button>().onClick.AddListener(OnClickAddCrystalBtn);
        bgTrans.Find("AddMatToFacility").GetComponent<Button>().onClick.AddListener(OnClickAddMatToFacility);
        bgTrans.Find("UnlockAllFacility").GetComponent<Button>().onClick.AddListener(OnClickUnlockAllFacilities);
        bgTrans.Find("AddMatToStoreHouse").GetComponent<Button>().onClick.AddListener(OnClickAddProductToStoreHouse);
        bgTrans.Find("FullAllFacilityMat").GetComponent<Button>().onClick.AddListener(OnClickFullAllFacilityMats);
        bgTrans.Find("UnlockNextRegion").GetComponent<Button>().onClick.AddListener(OnClickUnlockNextRegion);
        bgTrans.Find("ChangeGameSpd").GetComponent<Slider>().onValueChanged.AddListener(OnTimeSpdBarChange);
        bgTrans.Find("SwitchDayNight").GetComponent<Button>().onClick.AddListener(OnClickSwitchDayNight);
        bgTrans.Find("LevelUp").GetComponent<Button>().onClick.AddListener(OnClickLevelUpBtn);
        bgTrans.Find("CompleteCurrentMissions").GetComponent<Button>().onClick.AddListener(CompleteCurrentMissions);
        bgTrans.Find("CompleteAllMissionRemain3").GetComponent<Button>().onClick.AddListener(CompleteAllMissionRemain3);
    }

    /// <summary>
    /// These mission, level, day/night and region handlers each forward one click to one system
    /// method and read no input from the panel.
    /// </summary>
    private void CompleteAllMissionRemain3()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<MissionSystem>(SystemFlag.Mission)
            .ForceCompleteAllMissionRemain3();
    }

    private void CompleteCurrentMissions() //推进主线
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<MissionSystem>(SystemFlag.Mission)
            .ForceCompleteCurrentAllMissions();
    }

    private void OnClickLevelUpBtn()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).LevelUp();
    }

    private void OnClickSwitchDayNight()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<DayNightSystem>(SystemFlag.DayNight).SwitchDayNight();
    }

    private void OnTimeSpdBarChange(float value)
    {
        // The slider value is scaled by 20 and clamped to 0..20: 0.5 gives timeScale 10, and 0
        // pauses anything driven by scaled time.
        Time.timeScale = Mathf.Clamp(value * 20, 0, 20);
    }

    private void OnClickUnlockNextRegion()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).UnlockNextRegion();
    }

    /// <summary>
    /// Tops up every non-functional facility so that each material in MatsNeeded holds three times
    /// its listed amount.
    /// </summary>
    private void OnClickFullAllFacilityMats()
    {
        var allProductionDatas = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<ProductionModel>(ModelFlag.Production)
            .GetAllProductionDatas();

        var system = SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production);

        foreach (var keyValuePair in allProductionDatas)
        {
            var tmpData = keyValuePair.Value;
            // Functional buildings hold production state too, but they are no facilities to fill.
            if (DataManager.Instance.GetBuildingData(keyValuePair.Key.BuildingCode).BuildingType == BuildingType.FunctionalFacility) continue;

            foreach (var matRequired in tmpData.MatsNeeded)
            {
                // The target is three times the listed need minus what is already held: need 4
                // while holding 5 gives 12 - 5 = 7 added. Holding 12 or more gives zero or less
                // and is skipped.
                var need = matRequired.Value * 3 - tmpData.ContainMats[matRequired.Key];

                if (need > 0)
                {
                    system.AddMaterialsToFacility(keyValuePair.Key, matRequired.Key, need);
                }
            }
        }
    }

    public void OnClickOpenCloseBtn()
    {
        if (isOpen)
        {
            isOpen = false;
            bgTrans.gameObject.SetActive(false);
        }
        else
        {
            isOpen = true;
            bgTrans.gameObject.SetActive(true);
        }
    }

    private void OnClickAddCoinBtn()
    {
        // BigInteger.Parse throws FormatException on empty or non-numeric text. A leading minus
        // sign parses as a negative amount, and values beyond the int range are accepted.
        var val = BigInteger.Parse(bgTrans.Find("AddCoinBtn/InputField").GetComponent<InputField>().text);

        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player)
            .AddCoin(val,"作弊器",true);
    }
    private void OnClickAddCrystalBtn()
    { 
        // Unlike coin, crystal is parsed as int, so text beyond the Int32 range throws
        // OverflowException, in addition to the FormatException for bad text.
        var val = int.Parse(bgTrans.Find("AddCrystal/InputField").GetComponent<InputField>().text);
        
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player)
            .AddCrystal(val, "作弊器");
    }
    
    private void OnClickAddMatToFacility()
    {
        // Acts only while BuildingDetailUI is showing, and the target is whatever building that
        // view currently holds. Otherwise the click does nothing.
        if (SingletonDontDestroy<UIManager>.Instance.IsUIShowing("BuildingDetailUI"))
        {
            var buildingUi = SingletonDontDestroy<UIManager>.Instance
                .GetView<BuildingDetailUI>("BuildingDetailUI");

            var data = buildingUi.CurrentBuildingData;

            // The material code text is passed on as typed, with no check here.
            var nameInput = bgTrans.Find("AddMatToFacility/MatCode")
                .GetComponent<InputField>();

            var count = int.Parse(bgTrans.Find("AddMatToFacility/MatAmount")
                .GetComponent<InputField>().text);

            SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production).AddMaterialsToFacility(
                data, nameInput.text, count);
        }
    }

    /// <summary>
    /// Applies the same two calls to every facility of the raw material, production and functional
    /// types, reusing one list variable for each lookup.
    /// </summary>
    private void OnClickUnlockAllFacilities()
    {
        var model = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        
        List<BuildingData> datas = DataManager.Instance.GetFacilityListByType(BuildingType.RawMatFacility);
        
        for (int i = 0; i < datas.Count; i++)
        {
            model.UnlockBuilding(datas[i].BuildingCode);
            model.AddFacilityConstructTime(datas[i].BuildingCode, 1);
        }
        
        datas = DataManager.Instance.GetFacilityListByType(BuildingType.ProductionFacility);
        
        for (int i = 0; i < datas.Count; i++)
        {
            model.UnlockBuilding(datas[i].BuildingCode);
            model.AddFacilityConstructTime(datas[i].BuildingCode, 1);
        }
        
        datas = DataManager.Instance.GetFacilityListByType(BuildingType.FunctionalFacility);
        
        for (int i = 0; i < datas.Count; i++)
        {
            model.UnlockBuilding(datas[i].BuildingCode);
            model.AddFacilityConstructTime(datas[i].BuildingCode, 1);
        }
    }

    private void OnClickAddProductToStoreHouse()
    {
        var toggle = bgTrans.Find("AddMatToStoreHouse/Toggle").GetComponent<Toggle>();
        
        var name = bgTrans.Find("AddMatToStoreHouse/MatCode").GetComponent<InputField>().text;
        // The amount is parsed before the toggle is checked, so bad text throws before either path
        // runs.
        var amount = int.Parse(bgTrans.Find("AddMatToStoreHouse/MatAmount").GetComponent<InputField>().text);

        // With the toggle on, the product goes through PlayerSystem's shelf placement. With it
        // off, it is written straight to PlayerModel, skipping the system layer.
        if (toggle.isOn)
        {
            SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player)
                .RabbitPutProductToStoreHouseShelf(name, amount);
        }
        else
        {
            SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player)
                .IncreaseProductToStoreHouse(name, amount);
        }
    }
}
