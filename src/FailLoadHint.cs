using UnityEngine;

/// <summary>
/// Dismisses a hint on Fire1, but only after two seconds so an earlier click cannot close it at
/// once.
/// </summary>
public class FailLoadHint : MonoBehaviour
{
    private float time;    

    // 每次显示时重置计时
    void OnEnable()
    {
        time = 0;
    }    

    // Update is called once per frame
    void Update()
    {
        time+=Time.deltaTime;

        if (time > 2 && Input.GetButtonDown("Fire1"))
        {
            gameObject.SetActive(false);
        }
    }
}
