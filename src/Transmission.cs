/*
 * Teleporter: while the player stands in its trigger and it has been idle for more than 3 seconds,
 * the interaction button moves the player to destination, shows the load view and restarts the
 * cooldown.
 */
using UnityEngine;

public class Transmission : MonoBehaviour
{
    public Transform destination;
    public GameObject dialogueHint;
    public GameObject loadView;

    float OpenTime;
    Transform player;// 范围内的玩家

    private void FixedUpdate() {
        // The timer stops at 4, since the only check is whether it is above 3.
        if (OpenTime < 4)
        {
            OpenTime += Time.deltaTime;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag == "Player") player = collision.transform;
        if (OpenTime > 3&&collision.tag == "Player") {
            // The hint appears only on entry, so a player already inside when the cooldown ends
            // sees no hint.
            dialogueHint.SetActive(true);
        }
    }

    // 按键在Update中读取：物理回调并非每帧都有，刚体休眠时也不会调用
    private void Update() {
        if (OpenTime > 3 && player != null&&Input.GetButtonDown("Interaction"))
        {
            OpenTime = 0;
            dialogueHint.SetActive(false);
            loadView.SetActive(true);
            player.position = destination.position;
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.tag == "Player")
        {
            // Clearing the player stops Update from teleporting someone who is no longer in range.
            player = null;
            dialogueHint.SetActive(false);        }
    }
}
