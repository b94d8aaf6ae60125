/*
 * Lets the public CallBack method run whatever callBackAct holds, if anything.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimatorCallBack : MonoBehaviour
{
    public UnityAction callBackAct;

    public void CallBack()
    {
        callBackAct?.Invoke();
    }
}
