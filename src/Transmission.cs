using UnityEngine;

public class Transmission : MonoBehaviour
{
    public Transform destination;
    public GameObject dialogueHint;
    public GameObject loadView;

    /// <summary>
    /// Teleporter cooldown; it becomes usable again once more than 3 seconds have passed since the
    /// last use.
    /// </summary>
    float OpenTime;

    private void FixedUpdate() {
        if (OpenTime < 4)
        {
            // FixedUpdate uses the fixed step here through Time.deltaTime; counting stops at 4.
            OpenTime += Time.deltaTime;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (OpenTime > 3&&collision.tag == "Player") {
            dialogueHint.SetActive(true);
        }
    }

    private void OnTriggerStay2D(Collider2D collision) {
        if (OpenTime > 3 && collision.tag == "Player"&&Input.GetButtonDown("Interaction"))
        {
            OpenTime = 0;
            dialogueHint.SetActive(false);
            loadView.SetActive(true);
            // The loading view is switched on so that UiController freezes the player for a short
            // time after the teleport.
            collision.transform.position = destination.position;
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.tag == "Player")
        {
            dialogueHint.SetActive(false);        }
    }
}
