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
        float jian1 = jian.rotation.eulerAngles.z;
        // This uses the same facing test as Aim.Towards, so the body and arms turn together.
        if (jian1 > 0 && jian1 < 90 || jian1 > 270 && jian1 < 360)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }
}
