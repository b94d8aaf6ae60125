/*
 * Raises the public OnClick event for pointer clicks that Extension.IsPointerLegal accepts and
 * ignores all other pointers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ClickCheck : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent OnClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
            return;

        OnClick?.Invoke();
    }
}
