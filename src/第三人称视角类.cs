/*
 * Orbits the camera around a target on a sphere: dragging with the left mouse button changes yaw
 * and pitch, and the scroll wheel changes the radius. Start reads the starting angles and distance
 * from where the camera already is, and falls back to the object tagged "Player" when no target is
 * set. Each LateUpdate turns the angles and distance into a point through GetTargetPosition, moves
 * the camera toward it, either damped or at once, and then faces the target.
 */
using UnityEngine;

public class 第三人称视角类 : MonoBehaviour
{
    [Header("目标对象")]
    public Transform target;

    [Header("摄像机参数")]
    public float distance = 5f;
    public float minDistance = 1f;
    public float maxDistance = 15f;
    public float rotationSpeed = 2f;
    public float scrollSpeed = 2f;

    [Header("角度限制")]
    public float minVerticalAngle = -30f;
    public float maxVerticalAngle = 60f;

    [Header("平滑参数")]
    public float smoothTime = 0.1f;
    public bool useSmooth = true;

    [Header("鼠标灵敏度")]
    public float mouseSensitivity = 0.3f;

    /// <summary>
    /// Both angles are in degrees; yaw 0 with pitch 20 puts the camera on the target's +z side,
    /// raised by 20 degrees.
    /// </summary>
    private float currentX = 0;      // 以Y轴为中心，左右旋转
    private float currentY = 20;     // 以X轴为中心，上下旋转
    private Vector3 velocity = Vector3.zero;
    private float currentDistance;

    private Vector2 lastMousePosition;
    private bool isDragging = false;

    void Start()
    {
        // 如果没有指定目标，尝试查找
        if (target == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                target = player.transform;
            }
            else
            {
                Debug.LogWarning("未找到目标物体，请手动指定target！");
            }
        }

        // The default distance is used only when there is no target; otherwise it is replaced by
        // the measured distance, clamped to the allowed range.
        currentDistance = distance;

        // 初始化角度
        if (target != null)
        {
            // 获取当前摄像机方向
            Vector3 direction = (transform.position - target.position).normalized;
            // These are the inverse of GetTargetPosition, so the first frame places the camera
            // where it already was; pitch is not clamped here, only on the first drag.
            currentX = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            currentY = Mathf.Asin(direction.y) * Mathf.Rad2Deg;

            // 计算距离
            currentDistance = Vector3.Distance(transform.position, target.position);
            currentDistance = Mathf.Clamp(currentDistance, minDistance, maxDistance);
        }

        // The last position is reset again on each press, so the first drag frame does not jump by
        // however far the mouse moved while the button was up.
        lastMousePosition = Input.mousePosition;
    }

    void LateUpdate()
    {
        if (target == null)
            return;

        // 鼠标控制旋转
        if (Input.GetMouseButtonDown(0))
        {
            lastMousePosition = Input.mousePosition;
            isDragging = true;
        }
        else if (Input.GetMouseButton(0) && isDragging)
        {
            Vector2 currentMousePosition = Input.mousePosition;
            Vector2 deltaMouse = currentMousePosition - lastMousePosition;

            // 只有当鼠标移动距离大于一定值时才响应，避免细微的错位点击
            if (deltaMouse.magnitude > 0.1f)
            {
                // 获取屏幕分辨率标准化因子，使旋转速度在不同分辨率下保持一致
                float screenScale = Mathf.Min(Screen.width, Screen.height);
                // The sensitivity is divided by the shorter screen side; on a 1920x1080 screen
                // that gives 0.3/1080*100 ≈ 0.0278, and a 100-pixel drag with rotationSpeed 2
                // turns about 5.6 degrees.
                float normalizedSensitivity = mouseSensitivity / screenScale * 100f;

                // 转换鼠标移动方向
                float horizontal = deltaMouse.x * normalizedSensitivity;
                float vertical = deltaMouse.y * normalizedSensitivity;

                // 更新旋转角度
                currentX += horizontal * rotationSpeed;
                // The subtraction means that dragging upward lowers the pitch, moving the camera
                // down.
                currentY -= vertical * rotationSpeed;

                // 限制垂直角度
                currentY = Mathf.Clamp(currentY, minVerticalAngle, maxVerticalAngle);
            }

            // The last position is updated even when a move falls under the 0.1 threshold, so tiny
            // moves are dropped, not added up.
            lastMousePosition = currentMousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
        }

        // 鼠标滚轮控制缩放
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (Mathf.Abs(scroll) > 0.001f)
        {
            // 计算缩放量
            float zoomAmount = -scroll * scrollSpeed * currentDistance * 0.1f;
            // The step is proportional to the current distance: a scroll of 0.1 at distance 5 with
            // scrollSpeed 2 shortens it by 0.1, so zooming feels the same close up and far away.
            currentDistance += zoomAmount;
            currentDistance = Mathf.Clamp(currentDistance, minDistance, maxDistance);
        }

        // 计算目标位置
        Vector3 targetPosition = GetTargetPosition();

        // 设置摄像机位置
        if (useSmooth)
        {
            // SmoothDamp keeps its speed in velocity between frames, so angle and distance changes
            // are followed over about smoothTime seconds rather than at once.
            transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, smoothTime);
        }
        else
        {
            transform.position = targetPosition;
        }

        // 始终看向目标
        transform.LookAt(target);
    }

    Vector3 GetTargetPosition()
    {
        // 计算球面坐标
        float horizontalDistance = Mathf.Sin(currentX * Mathf.Deg2Rad);
        // The result is a unit direction (sin yaw·cos pitch, sin pitch, cos yaw·cos pitch), so the
        // camera's distance from the target always equals currentDistance.
        float verticalDistance = Mathf.Sin(currentY * Mathf.Deg2Rad);

        // 计算方向向量
        Vector3 direction = new Vector3(
            horizontalDistance * Mathf.Cos(currentY * Mathf.Deg2Rad),
            verticalDistance,
            Mathf.Cos(currentX * Mathf.Deg2Rad) * Mathf.Cos(currentY * Mathf.Deg2Rad)
        );

        // 应用距离
        return target.position + direction * currentDistance;
    }

    // 外部工具方法
    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
    }

    /// <summary>
    /// Only the angles and distance change here; with smoothing on, the camera moves to the new
    /// point gradually.
    /// </summary>
    public void ResetView()
    {
        currentX = 0;
        currentY = 20;
        currentDistance = distance;
    }

    // 调试信息
    void OnDrawGizmosSelected()
    {
        if (target == null) return;

        // 绘制视角范围
        Gizmos.color = Color.green;
        // The sphere shows the orbit radius the camera moves toward; while damping is still under
        // way the yellow line can be longer or shorter than it.
        Gizmos.DrawWireSphere(target.position, currentDistance);

        // 绘制中心线
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(target.position, transform.position);
    }
}
