/*
 * Drives the main orthographic camera over a ground plane at y = 0. Init fixes the angle and size,
 * centres on the map and enters the normal status, whose per-frame Update calls back into the pan
 * and zoom methods. Panning keeps the touched ground point under the finger and clamps the screen
 * centre to the map, and zoom is clamped to the size range. Focus moves are DOTween tweens, and
 * finger panning is refused while one runs. OnCameraMove and OnCameraSizeChanged fire after every
 * position or size change.
 */
using System;
using Data;
using DG.Tweening;
using Framework.Core;
using Framework.FSM;
using FSM.CameraCtrl;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 主相机控制：正交相机以 40° 俯视农场（地面为 XZ 平面），单指平移、双指缩放、聚焦建筑；
    /// 普通和布局两种状态（FSM.CameraCtrl）
    /// </summary>
    public class CameraController : SingletonDontDestroy<CameraController>, IFSM
    {
        /// <summary>
        /// 俯视角，与 UIManager.WorldUIOffset 一致
        /// </summary>
        private const float CameraAngle = 40f;

        /// <summary>
        /// 相机到所看地面点的距离
        /// </summary>
        private const float CameraDistance = 50f;

        /// <summary>
        /// 开始时看向地图中心（28 x 20 格，每格 2.56）；Init 时地图数据还没有读取
        /// </summary>
        private static readonly Vector3 MapCenter = new Vector3(14 * EnvironmentManager.BlockSize, 0, 10 * EnvironmentManager.BlockSize);

        /// <summary>
        /// These bound orthographicSize: SetCameraSize clamps into this range, and Init starts at
        /// the midpoint, which is 11 with the defaults.
        /// </summary>
        public float CameraMinSize = 8f;
        public float CameraMaxSize = 14f;

        /// <summary>
        /// 双指缩放速度（每秒改变的 orthographicSize）
        /// </summary>
        public float ZoomSpeed = 10f;

        public float FocusDuration = 0.3f;

        public event Action OnCameraMove;
        public event Action OnCameraSizeChanged;

        public Camera MainCamera { get; private set; }

        /// <summary>
        /// 从地面指向相机的方向
        /// </summary>
        public Vector3 CameraBackDirection => -MainCamera.transform.forward;

        /// <summary>
        /// 镜头越远（越大）建筑音效越弱：最小时为 1，最大时为 0
        /// </summary>
        public float SoundFurtherPriority => Mathf.InverseLerp(CameraMaxSize, CameraMinSize, MainCamera.orthographicSize);

        /// <summary>
        /// 屏幕中心所看的地面点（世界 XZ）
        /// </summary>
        public Vector2 GetCameraMiddleHorizontalPoint
        {
            get
            {
                Vector3 point = ScreenPointToGround(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
                return new Vector2(point.x, point.z);
            }
        }

        /// <summary>
        /// Both statuses are created once in Init and reused on every switch. currentStatus stays
        /// null until then, and Update tolerates that.
        /// </summary>
        private Status currentStatus;
        private NormalStatus normalStatus;
        private EditLayoutStatus editLayoutStatus;

        private Tween moveTween;
        private Tween sizeTween;

        public void Init()
        {
            MainCamera = Camera.main;
            MainCamera.orthographic = true;
            MainCamera.orthographicSize = (CameraMinSize + CameraMaxSize) / 2;
            MainCamera.transform.rotation = Quaternion.Euler(CameraAngle, 0, 0);
            // The rotation must be set before this, because GetCameraPosition backs off along the
            // camera's current forward direction.
            FocusTargetPositionWithoutMove(MapCenter);

            normalStatus = new NormalStatus(this);
            editLayoutStatus = new EditLayoutStatus(this);
            SwitchStatus(normalStatus);
        }

        private void Update()
        {
            currentStatus?.Update(Time.deltaTime);
        }

        public void SwitchStatus(Status status, params object[] args)
        {
            // OnExit of the outgoing status runs before OnEnter of the new one, and only OnEnter
            // receives args.
            currentStatus?.OnExit();
            currentStatus = status;
            currentStatus.OnEnter(args);
        }

        public void StartEditLayout()
        {
            SwitchStatus(editLayoutStatus);
        }

        public void EndEditLayout()
        {
            SwitchStatus(normalStatus);
        }

        #region 平移和缩放

        /// <summary>
        /// 相机被聚焦或引导移动时，不响应手指平移
        /// </summary>
        public bool IsCanMoveCameraView()
        {
            // A killed or completed tween counts as inactive, so panning resumes as soon as a
            // focus move ends.
            return moveTween == null || !moveTween.IsActive();
        }

        /// <summary>
        /// 手指按住的地面点跟着手指走；屏幕中心不出地图
        /// </summary>
        public void MoveCameraView()
        {
            InputData inputData = TouchInput.Instance.InputData;
            // 刚按下时输入状态还没切换，数据是上一次手势的
            if (!inputData.isAnyInput)
            {
                return;
            }

            Vector3 touchPosition = inputData.TouchesPosition[0];
            // Both screen points are projected to the ground, and the camera moves back by their
            // difference. Example: if the ground point under the finger moved from x 10 to x 12,
            // the camera shifts by −2 on X, and x 10 is again under the finger.
            Vector3 groundDelta = ScreenPointToGround(touchPosition) - ScreenPointToGround(touchPosition - inputData.MoveDeltas[0]);
            MainCamera.transform.position -= groundDelta;

            MapData mapData = DataManager.Instance.MapData;
            Vector2 middle = GetCameraMiddleHorizontalPoint;
            // Pushes the camera back by however far the screen centre lies outside 0..Width ×
            // BlockSize and 0..Height × BlockSize; inside the map the offset is zero. Example: a
            // centre at x = −1 adds +1 on X.
            MainCamera.transform.position += new Vector3(
                Mathf.Clamp(middle.x, 0, mapData.Width * EnvironmentManager.BlockSize) - middle.x, 0,
                Mathf.Clamp(middle.y, 0, mapData.Height * EnvironmentManager.BlockSize) - middle.y);
            OnCameraMove?.Invoke();
        }

        /// <summary>
        /// 双指张开：放大画面（镜头变小）
        /// </summary>
        public void TryEnlargeScreen(float deltaTime)
        {
            // Scaled by frame time: at ZoomSpeed 10 and a 0.1 s frame, the size drops by 1 before
            // clamping.
            SetCameraSize(MainCamera.orthographicSize - ZoomSpeed * deltaTime);
        }

        /// <summary>
        /// 双指合拢：缩小画面（镜头变大）
        /// </summary>
        public void TryZoomOutScreen(float deltaTime)
        {
            SetCameraSize(MainCamera.orthographicSize + ZoomSpeed * deltaTime);
        }

        public void SetCameraMinSize()
        {
            SetCameraSize(CameraMinSize);
        }

        private void SetCameraSize(float size)
        {
            // Player zoom always passes through this clamp and event; the guide tween below sets
            // the size directly without clamping.
            MainCamera.orthographicSize = Mathf.Clamp(size, CameraMinSize, CameraMaxSize);
            OnCameraSizeChanged?.Invoke();
        }

        public void CameraSizeChangeForGuide(float size, float duration)
        {
            sizeTween?.Kill();
            // Raises OnCameraSizeChanged on every tween step, and a new call kills any unfinished
            // size tween.
            sizeTween = DOTween.To(() => MainCamera.orthographicSize, value =>
            {
                MainCamera.orthographicSize = value;
                OnCameraSizeChanged?.Invoke();
            }, size, duration);
        }

        #endregion

        #region 聚焦

        public void FocusBuilding(BuildingPlaceSaveData buildingData)
        {
            // The reference cell comes from the environment model, and the footprint comes from
            // the building's table row looked up by code.
            Vector2Int refPos = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
            FocusRefPos(refPos, DataManager.Instance.GetBuildingData(buildingData.BuildingCode).PlaceData);
        }

        /// <summary>
        /// 看向建筑占地的中心（参考格在左下角，每格 2.56）
        /// </summary>
        public void FocusRefPos(Vector2Int refPos, int[] placeData)
        {
            // Example: refPos (3, 4) with placeData {2, 2} targets the ground point (4 ×
            // BlockSize, 0, 5 × BlockSize), which is the centre of the footprint.
            MoveCamera(GetCameraPosition(new Vector3((refPos.x + placeData[0] / 2f) * EnvironmentManager.BlockSize, 0, (refPos.y + placeData[1] / 2f) * EnvironmentManager.BlockSize)), FocusDuration);
        }

        /// <summary>
        /// 直接看向该点，没有移动过程
        /// </summary>
        public void FocusTargetPositionWithoutMove(Vector3 worldPos)
        {
            moveTween?.Kill();
            MainCamera.transform.position = GetCameraPosition(new Vector3(worldPos.x, 0, worldPos.z));
            OnCameraMove?.Invoke();
        }

        public void MoveCameraX(float x, float duration)
        {
            Vector3 position = MainCamera.transform.position;
            MoveCamera(new Vector3(x, position.y, position.z), duration);
        }

        private void MoveCamera(Vector3 cameraPosition, float duration)
        {
            moveTween?.Kill();
            // OnCameraMove fires on each tween step, so listeners follow the motion rather than
            // only its end.
            moveTween = MainCamera.transform.DOMove(cameraPosition, duration).OnUpdate(() => OnCameraMove?.Invoke());
        }

        private Vector3 GetCameraPosition(Vector3 groundPoint)
        {
            // The camera sits CameraDistance units back along its view direction from the ground
            // point; with an orthographic camera this distance does not change the view scale.
            return groundPoint + CameraBackDirection * CameraDistance;
        }

        /// <summary>
        /// 屏幕点沿相机朝向落到地面（y = 0）的位置
        /// </summary>
        private Vector3 ScreenPointToGround(Vector3 screenPosition)
        {
            Vector3 origin = MainCamera.ScreenToWorldPoint(screenPosition);
            Vector3 forward = MainCamera.transform.forward;
            // Slides the near-plane point along forward until y reaches 0. forward.y is negative
            // at a 40° pitch, so the divisor is never zero. Example: origin y 30 with forward.y
            // about −0.643 steps about 46.7 units forward.
            return origin - forward * (origin.y / forward.y);
        }

        #endregion
    }
}
