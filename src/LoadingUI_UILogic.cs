using DG.Tweening;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI_UILogic : UILogic
{
    private Image loadProgressImg;
    private Tween loadProgressTween;

    public override void InitUI()
    {
        var tran = parentUIView.transform;
        loadProgressImg = tran.Find("Progress").GetComponent<Image>();
        tran.Find("AgeNote").GetComponent<ClickCheck>().OnClick.AddListener(OnClickAgeNote);
    }

    /// <summary>
    /// Progress is reset to empty on every show; a tween left from a previous showing is killed
    /// first so it cannot move the fill back to its old target.
    /// </summary>
    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
        if (loadProgressTween != null && loadProgressTween.IsActive())
        {
            loadProgressTween.Kill();
        }
        loadProgressImg.fillAmount = 0;
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    /// <summary>
    /// Kills any running fill tween so only the latest target is animated, over 0.25 seconds from
    /// the current fill.
    /// </summary>
    public void SetProgress(float progress)
    {
        if (loadProgressTween != null && loadProgressTween.IsActive())
        {
            loadProgressTween.Kill();
        }

        loadProgressTween = loadProgressImg.DOFillAmount(progress, 0.25f).SetEase(Ease.Linear);
    }

    private void OnClickAgeNote()
    {
        SingletonDontDestroy<UIManager>.Instance.ShowView<AgeNoteUI>("AgeNoteUI", "OutGame");
    }
}
