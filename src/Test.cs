/*
 * Logs the touch count every frame and toggles imgObj's active state on each Space key press.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public GameObject imgObj;
    void Update()
    {
        Debug.Log(Input.touches.Length);
        if (Input.GetKeyDown(KeyCode.Space))
        {
            imgObj.SetActive(!imgObj.activeSelf);
        }
    }
}
