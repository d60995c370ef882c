/*
 * Mirrors this object horizontally each frame from the given bone's z angle: above 0 and below 90,
 * or above 270 and below 360, faces right, and anything else faces left, the same test Aim uses.
 */
using UnityEngine;

public class Body : MonoBehaviour
{
    public Transform jian;//指定大臂进行body转向处理
    
    private void Update()
    {
        Towards();//角色翻转
    }

    //身体翻转
    private void Towards()
    {
        float angle = jian.rotation.eulerAngles.z;
        if (angle > 0 && angle < 90 || angle > 270 && angle < 360)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }
}
