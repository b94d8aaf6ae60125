/*
 * Manages a scroll list of region entries and loads their data lazily. Init must run first: it
 * looks up four fixed children under Mask/Content and initialises each entry with this panel. The
 * first Show loads every entry's data once and then rebuilds the layout. Later Shows only
 * reactivate the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MapRegionPanel : MonoBehaviour
{
    private Dictionary<int, MapEditorRegionCtrl> allRegionCtrls;
    private RectTransform contentRectTransform;
    private bool isEverLoad;

    public void Init()
    {
        Transform contentTrans = transform.Find("Mask/Content");
        contentRectTransform = contentTrans.GetComponent<RectTransform>();
        // Keys are the region indices 0 to 3, matching the child names Region0Info to Region3Info.
        allRegionCtrls = new Dictionary<int, MapEditorRegionCtrl>(4);
        for (int i = 0; i < 4; i++)
        {
            MapEditorRegionCtrl regionCtrl = contentTrans.Find($"Region{i}Info").GetComponent<MapEditorRegionCtrl>();
            allRegionCtrls.Add(i, regionCtrl);
            regionCtrl.Init(this);
        }
    }

    /// <summary>
    /// 因为打开面板后再会数据显示所以需要强制刷新下面板
    /// </summary>
    public void ForceRebuildLayout()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentRectTransform);
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
        LoadRegionInfo();
    }

    // 只在显示的时候再读取，防止不必要的内存占用
    private void LoadRegionInfo()
    {
        // The flag is never cleared, so data loaded on the first Show is not reloaded on later
        // Shows.
        if(isEverLoad) return;
        // 标记一下
        isEverLoad = true;
        foreach (KeyValuePair<int,MapEditorRegionCtrl> regionCtrl in allRegionCtrls)
        {
            regionCtrl.Value.LoadRegionInfo();
        }
        // The entries change content after the panel has become active, so the layout is rebuilt
        // immediately to resize the content.
        ForceRebuildLayout();
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
