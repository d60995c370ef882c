/*
 * Follows the target in LateUpdate, easing with SmoothDamp toward a point 5 units above and 10
 * behind it, and starts on the target itself.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform target;//角色对象
    private Vector3 offset;//摄像机偏移量

    private void Start()
    {
        // 开始瞬移
        transform.position = target.position;
        // 设置偏移量
        offset = new Vector3(0, 5, -10);
    }

    private void Update()
    {

    }

    //摄像机抖动解决方法
    private float smoothTime = 0.3f;//平滑时间系数
    private Vector3 velocity = Vector3.zero;

    private void LateUpdate()
    {
        Vector3 destination = target.position + offset;//目标跟随点
        //设置摄像机目前位置与目标跟随点之间的平滑移动，解决抖动问题
        transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, smoothTime);
    }
}
