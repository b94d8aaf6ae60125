/*
 * Shows the accumulated offline income and offers a plain or a doubled collection. Show reports an
 * ad impression to the SDK manager and writes the formatted amount. Both buttons close the view
 * before handing collection to the offline income system. The doubled collection runs only from
 * the rewarded ad's completion callback, or at once when the debugger's ad-skip flag is set.
 */
using Framework;
using Framework.Core;
using Framework.Debugger;
using UnityEngine;
using UnityEngine.UI;

public class OfflineResourceUI_UILogic : UILogic
{
    private Text coinText;

    public override void InitUI()
    {
        var tran = parentUIView.transform;
        coinText = tran.Find("Bg/Amount").GetComponent<Text>();

        tran.Find("Bg/WatchAdBtn").GetComponent<Button>().onClick.AddListener(OnClickDoubleCollect);
        tran.Find("Bg/Btn").GetComponent<Button>().onClick.AddListener(OnClickCollect);
    }

    public override void Show()
    {
        SingletonDontDestroy<SDKManager>.Instance.RabbitShowAd("双倍离线收益");
        SetBaseInfo();
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    private void SetBaseInfo()
    {
        // The amount is read once per Show and is not refreshed while the view stays open.
        coinText.text = Price.PriceTranslation(SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<OfflineIncomeModel>(ModelFlag.OfflineIncome).OfflineIncomeAccu);
    }

    private void OnClickCollect()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<OfflineIncomeSystem>(SystemFlag.OfflineIncome).PlayerCollectOfflineIncome();
        SingletonDontDestroy<UIManager>.Instance.HideView("OfflineResourceUI");
    }

    private void OnClickDoubleCollect()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");

        // The view closes before the ad plays, so if the completion callback never runs, this view
        // collects nothing.
        SingletonDontDestroy<UIManager>.Instance.HideView("OfflineResourceUI");

        if (SingletonDontDestroy<DebuggerManager>.Instance.Debugger.IsStepOverAdvertise)
        {
            // Skipping returns before both the SDK click report and the ad.
            OnAdComplete();
            return;
        }


        SingletonDontDestroy<SDKManager>.Instance.RabbitClickAd("双倍离线收益");
        // OnAdComplete is passed as the callback, so the doubled collection happens only when the
        // ad call invokes it.
        AdBase.Instance.ShowRewardedAdVideo(OnAdComplete, "双倍离线收益");
    }

    private void OnAdComplete()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<OfflineIncomeSystem>(SystemFlag.OfflineIncome).PlayerCollectOfflineIncomeDouble();
    }
}
