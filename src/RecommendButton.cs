/*
 * A press-and-hold button. A press fires PressEvent(false) once. Holding past
 * StartContinueTriggerTime switches to repeated PressEvent(true) calls, and the gap between them
 * shrinks by ContinueTriggerChangeStep each time until it is no longer above MinTriggerInterval.
 * Update runs whichever step updateAction holds, and releasing the button or disabling it clears
 * that step.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RecommendButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [Header("开始触发连续按下事件的时长")]
    public float StartContinueTriggerTime = 0.5f;
    [Header("连续触发时间间隔")]
    public float ContinueTriggerInterval = 0.2f;
    [Header("触发时长变化步长")]
    public float ContinueTriggerChangeStep = 0.01f;
    [Header("最短触发时长")]
    public float MinTriggerInterval = 0.1f;

    /// <summary>
    /// Seconds counted in the current phase; it resets on each press and after each repeat.
    /// </summary>
    private float timeCounter;
    private float targetInterval;
    private Action updateAction;

    public Button Btn;
    private bool isInteractive;
    public bool IsInteractive
    {
        get { return isInteractive; }
        // Turning it off also stops a repeat still running from a held press.
        set { Btn.interactable = value; isInteractive = value; if (!value) updateAction = null; }
    }

    public event Action<bool> PressEvent;

    private void Update()
    {
        updateAction?.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A disabled button neither fires nor starts repeating.
        if (!isInteractive)
            return;
        PressEvent?.Invoke(false);
        timeCounter = 0;
        updateAction = CounterAction;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        updateAction = null;
    }

    private void CounterAction()
    {
        timeCounter += Time.deltaTime;
        if (timeCounter >= StartContinueTriggerTime)
        {
            targetInterval = ContinueTriggerInterval;
            // Starting the counter at the full interval makes the first repeat fire on the very
            // next frame.
            timeCounter = targetInterval;
            updateAction = TriggerAction;
        }
    }

    private void TriggerAction()
    {
        timeCounter += Time.deltaTime;
        if (timeCounter >= targetInterval)
        {
            PressEvent?.Invoke(true);
            timeCounter = 0;
            // With the defaults, the gap goes 0.2, 0.19 and so on down to about 0.1 after ten
            // repeats, then stays there.
            if (targetInterval > MinTriggerInterval)
            {
                targetInterval -= ContinueTriggerChangeStep;
            }
        }
    }
}
