/*
 * Deals melee damage in an axis-aligned rectangle that starts at wideCenter, extends length units
 * upward and is width wide. Attack gathers candidates with a circle overlap and keeps those whose
 * pivot lies inside the rectangle. Each object is damaged only once until cleanAlreadyEnemys
 * clears the record.
 */
using System.Collections.Generic;
using UnityEngine;

public class RectangleAttack : MonoBehaviour
{
    public float length, width;
    public Transform wideCenter;
    public LayerMask layerMask;
    private float radius;
    public int count;
    public Vector2 p1, p2, p3, p4;
    private List<GameObject> alreadyEnemys;

    private void Start()
    {
        // The radius is taken before width is halved, giving the distance to the far corners:
        // length 4 and width 6 give radius 5 and a half-width of 3.
        radius = Mathf.Sqrt(length * length + width * width / 4);
        width /= 2;
        alreadyEnemys = new List<GameObject>();
    }

    public int Attack(float damage)
    {
        // 置为0
        count = 0;

        p1 = new Vector2(wideCenter.transform.position.x - width, wideCenter.transform.position.y);
        p2 = new Vector2(wideCenter.transform.position.x + width, wideCenter.transform.position.y);
        p3 = new Vector2(p2.x, p2.y + length);
        p4 = new Vector2(p1.x, p1.y + length);

        Collider2D[] colliders = Physics2D.OverlapCircleAll(wideCenter.transform.position, radius, layerMask);

        if (colliders.Length != 0)
        {
            foreach (Collider2D enemy in colliders)
            {
                if (!alreadyEnemys.Contains(enemy.gameObject) && InRectangleAttack(enemy))
                {
                    // The mask must equal layer 9 or layer 6 exactly; any other mask records hits
                    // without dealing damage. Only layer-9 targets with nonzero HP are counted.
                    if (layerMask.value == 1 << 9)
                    {

                        var enemie = enemy.GetComponent<Enemie>();
                        if (enemie.HP != 0)
                        {
                            count++;
                            enemie.Hurt(damage);
                        }
                    }
                    else if (layerMask.value == 1 << 6)
                    {
                        var p = enemy.GetComponent<PlayerController>();
                        p.Hurt(damage);
                    }
                    alreadyEnemys.Add(enemy.gameObject);
                }
            }
        }
        return count;

    }

    public bool InRectangleAttack(Collider2D enemy)
    {
        Vector2 P = new Vector2(enemy.transform.position.x, enemy.transform.position.y);
        // The point is inside or on the edge when it lies on the same side of each pair of
        // opposite edges, judged by cross-product signs. Only the transform position is tested,
        // not the collider's extent.
        if (GetCross(p1, p2, P) * GetCross(p3, p4, P) >= 0 && GetCross(p2, p3, P) * GetCross(p4, p1, P) >= 0)
        {
            return true;
        }
        return false;
    }


    private float GetCross(Vector2 p1, Vector2 p2, Vector2 p)
    {
        return (p2.x - p1.x) * (p.y - p1.y) - (p.x - p1.x) * (p2.y - p1.y);
    }

    public void cleanAlreadyEnemys()
    {
        alreadyEnemys.Clear();
    }
}
