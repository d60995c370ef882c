/*
 * Tracks one enemy spawned for this trigger area and drives the area's doors and reward. SetUse
 * disables the collider, and SetEnemie supplies the enemy. While that enemy is alive, each physics
 * step tries to close the doors, which also activates the enemy, once the player is between them.
 * When the enemy dies, the doors open, the treasure box appears, and the area re-arms after 180
 * seconds. When the enemy disappears with HP left, the area re-arms at once.
 */
using UnityEngine;

public class EnemiesBirth : MonoBehaviour
{
    public int enemieNumber;
    public int amount;

    bool isUse;
    float coolingTime;
    BoxCollider2D boxCollider2D;
    GameObject enemie;
    Enemie enemieScript;
    Transform player;
    public GameObject door_Left;
    public GameObject door_Right;
    public GameObject TreasureBox;

    bool isOrgan;

    void Start()
    {
        boxCollider2D = GetComponent<BoxCollider2D>();
        boxCollider2D.enabled = true;
    }

    private void FixedUpdate()
    {
        if (isUse)
        {
            //땍屢
            if (!enemie.activeInHierarchy && enemieScript.HP == 0)
            {
                // Time.deltaTime inside FixedUpdate gives the fixed step, so this counts real
                // seconds; 180 means three minutes before the collider is re-enabled.
                coolingTime += Time.deltaTime;
                if (coolingTime > 180)
                {
                    isUse = false;
                    boxCollider2D.enabled = true;
                    coolingTime = 0;
                }

                // isOrgan ensures the doors are opened and the reward is shown only once.
                if (isOrgan)
                {
                    StopOrgan();
                }
            }
            //灌땍屢（땍屢든桿댄）
            else if (!enemie.activeInHierarchy && enemieScript.HP != 0)
            {
                // An enemy that despawned alive re-arms the area with no cooldown.
                isUse = false;
                boxCollider2D.enabled = true;
                coolingTime = 0;

                if (isOrgan)
                {
                    StopOrgan();
                }
            }
            //흼뫘槨퇀덜橄昑
            else if (!isOrgan)
            {
                // Retries on every step until the player stands between the doors.
                OpenOrgan();
            }
        }
    }

    public void SetUse()
    {
        isUse = true;
        boxCollider2D.enabled = false;
    }

    public void SetEnemie(GameObject enemie)
    {
        this.enemie = enemie;
        enemieScript = enemie.GetComponentInChildren<Enemie>();
        // The player reference comes from the enemy, so the enemy's player field must already be
        // set, as EnemiesPool.GetEnemie does.
        player = enemieScript.player;
    }

    void OpenOrgan()
    {
        if (door_Left != null && door_Right != null)
        {
            // The player must be more than 5 units inside both doors horizontally and within 20
            // vertically of each. Example: doors at x 0 and 30 with the player at x 10 gives 0 < 5
            // and 30 > 15, so the doors close.
            if ((door_Left.transform.position.x < player.position.x - 5 && door_Right.transform.position.x > player.position.x + 5)
                && (Mathf.Abs(door_Left.transform.position.y - player.position.y) < 20 && (Mathf.Abs(door_Right.transform.position.y - player.position.y) < 20)))
            {
                enemieScript.SetNowActive(true);
                door_Left.SetActive(true);
                door_Right.SetActive(true);
                isOrgan = true;
            }
            else
            {
                // Until then the enemy stays inactive, so Hurt ignores damage and a boss checking
                // GetNowActive stays dormant.
                enemieScript.SetNowActive(false);
            }
        }
    }

    void StopOrgan()
    {
        if (door_Left != null && door_Right != null)
        {
            door_Left.SetActive(false);
            door_Right.SetActive(false);
        }

        if (TreasureBox != null)
        {
            TreasureBox.SetActive(true);
        }

        isOrgan = false;
    }
}
