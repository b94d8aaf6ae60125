/*
 * Opens OfflineResourceUI on the Tips layer to show the offline income hint.
 */
using Data;
using Framework;
using Framework.Core;
using UnityEngine;

public class OfflineIncomeView : ViewBase
{
    public override ViewFlag ViewFlag => ViewFlag.OfflineIncome;
    public void ShowOfflineHint()
    {
        SingletonDontDestroy<UIManager>.Instance.ShowView<OfflineResourceUI>("OfflineResourceUI", "Tips");
    }
}
