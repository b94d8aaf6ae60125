/*
 * MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class TruckDetailUI_UIAnim : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
