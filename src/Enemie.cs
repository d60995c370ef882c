/*
 * A base class for enemies that holds their shared stats and movement helpers. Facing is encoded
 * in the sign of localScale.x: positive faces left and negative faces right. LookAt sets the sign,
 * and LevelMove and DetectionRoadBlock read it. HP is clamped at 0, which subclasses treat as
 * death. UnActive hands the object back to EnemiesPool and drops money only when HP is 0.
 */
using UnityEngine;

public class Enemie : MonoBehaviour
{
    //란僑
    public int enemieNo;
    public string enemieName;

    public float maxHp;
    public float HP;
    public float movePower;

    public float jumpPower;
    public float atkRange;
    public float searchRange;
    public float followRange;

    public bool isHurt;

    public Transform player;
    public Transform brithPoint;
    public float unActiveRange = 160;

    public int moneyNumber;

    private bool isActive = true;

    public bool ArriveTarget(Vector3 target, Vector3 nowPosition)
    {
        // Anything within 0.2 units counts as arrived.
        if (Vector3.Distance(target, nowPosition) < 0.2f)
        {
            return true;
        }
        return false;
    }

    //롸炬路零股뺏
    public bool DetectionRoadBlock(float distance)
    {
        // The ray is cast along the facing given by the sign of localScale.x and hits layer 7
        // only.
        Vector3 direction = transform.localScale.x > 0 ? Vector3.left : Vector3.right;
        if (Physics2D.Raycast(transform.position, direction, distance, 1 << 7))
        {
            return true;
        }
        return false;
    }

    //꾠榴쥣
    public void LookAt(Vector3 target)
    {
        // The method ignores the no-target marker and any target within 0.2 horizontally, which
        // stops flicker when the target is almost straight above or below.
        if (target == Vector3.forward || Mathf.Abs(target.x - transform.position.x) < 0.2f)
        {
            return;
        }
        if (target.x >= transform.position.x)
        {
            transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, 1);
        }
        else
        {
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, 1);
        }
    }

    public Vector3 LevelMove(float movePower)
    {
        Vector3 direction = transform.localScale.x > 0 ? Vector3.left : Vector3.right;

        return direction * movePower * Time.deltaTime;
    }

    public void Hurt(float damage)
    {
        // An inactive enemy ignores all damage, and zero damage does not trigger the hurt flag.
        if (!isActive)
        {
            return;
        }
        if (damage == 0)
        {
            return;
        }
        // HP is clamped at 0. Example: HP 5 and damage 5 fails HP > damage, so HP becomes 0.
        if (HP > damage)
        {
            HP -= damage;
        }
        else
        {
            HP = 0;
        }
        isHurt = true;
    }

    public void UnActive()
    {
        // Money drops only on a kill; despawning for distance drops nothing.
        if (HP == 0)
        {
            MoneyPool.instance.DropMoneys(transform, moneyNumber);
        }
        //존밧
        GetComponent<SpriteRenderer>().color = Color.white;
        EnemiesPool.instance.RecycleEnemie(gameObject);
    }

    //흼뫘
    public void SetNowActive(bool active)
    {
        isActive = active;
    }

    public bool GetNowActive()
    {
        return isActive;
    }
}
