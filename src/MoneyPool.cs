/*
 * Keeps a reusable set of coin objects. Awake creates poolSize inactive coins; GetMoney hands out
 * the first inactive one, or makes a new one when all are in use; and RecycleMoney just
 * deactivates a coin. DropMoneys scatters coins of random value from a point.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoneyPool : MonoBehaviour
{
    public static MoneyPool instance;
    public GameObject moneyPrefab;
    public int poolSize = 10;
    private List<GameObject> moneyPool;

    private void Awake() {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second pool destroys its own object, leaving the first one as instance.
            Destroy(this.gameObject);
        }
        moneyPool = new List<GameObject>();
        for (int i = 0; i < poolSize; i++)
        {
            GameObject money = Instantiate(moneyPrefab, this.transform);
            money.SetActive(false);
            moneyPool.Add(money);
        }
    }

    public GameObject GetMoney()
    {
        foreach (GameObject money in moneyPool)
        {
            if (!money.activeInHierarchy)
            {
                money.SetActive(true);
                return money;
            }
        }
        // The pool grows instead of failing, so its size equals the most coins that were ever out
        // at once.
        GameObject newMoney = Instantiate(moneyPrefab, transform);
        newMoney.SetActive(true);
        moneyPool.Add(newMoney);
        return newMoney;
    }  
  
    public void RecycleMoney(GameObject money)
    {
        money.SetActive(false);
    }

    public void DropMoneys(Transform transform,int number)
    {
        for(int i = 0; i < number; i++)
        {
            // Value ranges from 0 to 5; a zero, with a 1 in 18 chance, drops no coin, so number is
            // only an upper bound on coins.
            int count = Random.Range(0, 2) + Random.Range(0, 3) + Random.Range(0, 3);
            if (count == 0) continue;
            GameObject money = GetMoney();
            money.transform.position = transform.position;
            Money m = money.GetComponent<Money>();
            Rigidbody2D rb = money.GetComponent<Rigidbody2D>();
            Vector2 dir = new Vector2(Random.Range(-2f, 2f), Random.Range(-0.1f, 0.1f));
            // Launch is mostly sideways: horizontal speed up to 40, vertical speed up to 2.
            rb.velocity = dir * 20;
            m.SetNumber(count);
        }
    }
}
