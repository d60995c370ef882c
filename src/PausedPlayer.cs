/*
 * Singleton that freezes and restores the player's input by disabling and enabling the
 * PlayerController and the Aim on the player's Arm child. The references are found in Start, so
 * the calls work only after Start has run.
 */
using UnityEngine;

public class PausedPlayer : MonoBehaviour
{
    public static PausedPlayer intance;

    private GameObject player;
    private PlayerController playerController;
    private Aim aim;

    private void Start() {
        if (intance != null)
        {
            // Only the first instance stays.
            Destroy(gameObject);
        }
        else
        {
            intance = this;
        }
        player = GameObject.FindWithTag("Player");
        playerController = player.transform.GetComponent<PlayerController>();
        aim = player.transform.Find("Arm").GetComponent<Aim>();
    }

    public void PausedPlayerContoller()
    {
        playerController.enabled = false;
        aim.enabled = false;
    }

    public void OpenPlayerContoller()
    {
        playerController.enabled = true;
        aim.enabled = true;
    }
}
