/*
 * A popup view that creates its logic object, keeps it in a field, and passes each Unity Update
 * frame on to that logic.
 */
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdvertisePopoutWinUI : UIView
{
    private AdvertisePopoutWinUI_UILogic _logic;
    
    protected override UILogic GetUILogic()
    {
        _logic = new AdvertisePopoutWinUI_UILogic();
        return _logic;
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }
    
    private void Update()
    {
        _logic.Update();
    }
}
