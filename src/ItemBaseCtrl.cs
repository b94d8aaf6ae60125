/*
 * Base item holding a code key and an abstract Recycle.
 */
using UnityEngine;

public abstract class ItemBaseCtrl : MonoBehaviour
{
    public string code;

    public abstract void Recycle();
}
