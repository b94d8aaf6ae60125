/*
 * Pans and zooms the map editor's camera rig each frame, and ignores all input while the pointer
 * is over UI. The scroll wheel changes the child camera's orthographicSize, clamped to MinSize and
 * MaxSize. Holding the right mouse button moves the rig itself across the ground plane.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapEditorCameraController : MonoBehaviour
{
    private Camera m_Camera;
    /// <summary>
    /// 滚轮滑动速度
    /// </summary>
    public float WheelSpeed=10;
    /// <summary>
    /// 相机最小聚焦区域
    /// </summary>
    public float MinSize;
    public float MaxSize;

    private Vector3 preDragMousePos;

    private void Awake()
    {
        // The camera must be a child named "Main Camera". Zoom changes that camera, while panning
        // moves this transform.
        m_Camera = transform.Find("Main Camera").GetComponent<Camera>();
    }

    private void Update()
    {
        //若在UI摁下，就不响应场景操作
        if (EventSystem.current.IsPointerOverGameObject())
        {
            // The drag start still follows the pointer, so a pan resumed outside UI does not jump.
            preDragMousePos = Input.mousePosition;
            return;
        }

        float wheelValue=Input.GetAxis("Mouse ScrollWheel");
        if(wheelValue!=0)
        {
            if(wheelValue>0)
            {
                // Any wheel input changes the size by a fixed Time.deltaTime*WheelSpeed, whatever
                // the wheel amount. At 60 fps with WheelSpeed 10 that is about 0.17 per frame.
                m_Camera.orthographicSize -= Time.deltaTime*WheelSpeed;
                if(m_Camera.orthographicSize<MinSize)
                {
                    m_Camera.orthographicSize = MinSize;
                }
            }
            else
            {
                m_Camera.orthographicSize += Time.deltaTime * WheelSpeed;
                if (m_Camera.orthographicSize > MaxSize)
                {
                    m_Camera.orthographicSize = MaxSize;
                }
            }
        }

        if(Input.GetMouseButtonDown(1))
        {
            preDragMousePos = Input.mousePosition;
        }

        if(Input.GetMouseButton(1))
        {
            Vector3 dragOfScreenPoint=Input.mousePosition-preDragMousePos;
            // Screen x maps to world x and screen y to world z. The delta is subtracted so the
            // ground follows the cursor: a 50 pixel drag to the right in a 0.02 s frame moves the
            // rig 1 unit toward -x.
            transform.position-=new Vector3(dragOfScreenPoint.x,0,dragOfScreenPoint.y)*Time.deltaTime;

            preDragMousePos = Input.mousePosition;
        }
    }

    /// <summary>
    /// 由真实世界的Y值返回相机需要偏移的Z值
    /// </summary>
    /// <param name="worldY"></param>
    /// <returns></returns>
    public static float GetOffZ(float worldY)
    {
        // Gives the horizontal run of a line sloping down at 40°, so worldY 10 returns about
        // 11.92.
        return worldY / Mathf.Tan(40f*Mathf.Deg2Rad);
    }
}
