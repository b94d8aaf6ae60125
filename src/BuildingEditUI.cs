/*
 * A floating confirm/cancel pair shown while a building is edited. ShowUI activates it, stores the
 * two callbacks, registers it with WorldUIManager and starts a coroutine that pins it to the
 * target plus the offset. HideUI undoes those steps. Each button plays a click sound and then
 * invokes whichever callback ShowUI last stored; a null callback means only the sound plays.
 */
using Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingEditUI : MonoBehaviour
{
    private System.Action confirmAction;
    private System.Action cancelAction;
    private Transform followTarget;
    private Vector3 followOffset;
    private Button confirmBtn;
    public Button ConfirmBtn => confirmBtn;

    private void Awake()
    {
        confirmBtn = transform.Find("ConfirmBtn").GetComponent<Button>();
        confirmBtn.onClick.AddListener(OnClickConfirmBtn);
        transform.Find("CancelBtn").GetComponent<Button>().onClick.AddListener(OnClickCancelBtn);
    }

    public void ShowUI(System.Action confirmAction, System.Action cancelAction, Transform followTarget, Vector3 offset)
    {
        gameObject.SetActive(true);
        this.confirmAction = confirmAction;
        this.cancelAction = cancelAction;
        this.followTarget = followTarget;
        followOffset = offset;
        Singleton<WorldUIManager>.Instance.AddWorldUI(gameObject);
        // Started after SetActive(true), because Unity cannot start a coroutine on an inactive
        // object. It runs until HideUI stops it.
        StartCoroutine(Follow_IE());
    }

    private IEnumerator Follow_IE()
    {
        while (true)
        {
            // followTarget must stay alive while the UI is shown; the position is refreshed once
            // per frame.
            transform.position = followTarget.position + followOffset;
            yield return null;
        }
    }

    public void HideUI()
    {
        Singleton<WorldUIManager>.Instance.RemoveWorldUI(gameObject);
        gameObject.SetActive(false);
        StopAllCoroutines();
    }

    private void OnClickConfirmBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        confirmAction?.Invoke();
    }
    private void OnClickCancelBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        cancelAction?.Invoke();
    }

    /// <summary>
    /// Only greys out confirm; the cancel button stays usable.
    /// </summary>
    public void SetConfirmBtnInteractive(bool isInteractive)
    {
        confirmBtn.interactable = isInteractive;
    }
}
