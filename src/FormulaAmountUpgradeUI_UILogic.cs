/*
 * Handles the formula-amount tips panel shown as the FormulaAmountUpgradeUI view, and reports its
 * opening, its closing and the upgrade click to SDKManager. Both buttons play the click sound and
 * close FarmDetailUI and this panel. Only the upgrade button then opens FormulaUpgradeUI on the
 * "Normal" layer; the research button opens nothing further.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Framework.Core;

public class FormulaAmountUpgradeUI_UILogic : UILogic
{
    #region Base Methods
    public override void InitUI()
    {
        Transform tempTrans = parentUIView.transform;

        //研究配方
        tempTrans.Find("ResearchBg/ResearchFormulaBtn").GetComponent<Button>().onClick.AddListener(OnClickResearchBtn);
        //提高单次配方上限
        tempTrans.Find("ResearchBg/FormulaUpgradeBtn").GetComponent<Button>().onClick.AddListener(OnClickFormulaUpgradeBtn);
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
        Framework.SingletonDontDestroy<SDKManager>.Instance.RabbitFarmProductTipsOpen();
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
        Framework.SingletonDontDestroy<SDKManager>.Instance.RabbitFarmProductTipsClose();
    }
    #endregion

    #region Other Methods
    private void OnClickResearchBtn()
    {
        // Unlike the upgrade path, this click sends no SDKManager event.
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("FarmDetailUI");
        SingletonDontDestroy<UIManager>.Instance.HideView("FormulaAmountUpgradeUI");
    }

    private void OnClickFormulaUpgradeBtn()
    {
        Framework.SingletonDontDestroy<SDKManager>.Instance.RabbitFarmProductTipsFromula();
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("FarmDetailUI");
        SingletonDontDestroy<UIManager>.Instance.HideView("FormulaAmountUpgradeUI");
        SingletonDontDestroy<UIManager>.Instance.ShowView<FormulaUpgradeUI>("FormulaUpgradeUI", "Normal"); //配方提升界面
    }

    #endregion
}
