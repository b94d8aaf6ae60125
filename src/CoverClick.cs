/*
 * Accepts pointer clicks on its object without acting on them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CoverClick : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {

    }
}
