/*
 * A dropped coin worth a set amount: touching the player adds that amount to both money and
 * experience. A coin that is not picked up returns to MoneyPool after 180 seconds.
 */
using System.Collections;
using UnityEngine;

public class Money : MonoBehaviour
{
    private int number;

    private bool isGet;

    private void OnEnable()
    {
        // Restarted on every reuse; deactivating the coin stops the running timer.
        StartCoroutine(DisMoney());
    }

    IEnumerator DisMoney()
    {
        yield return new WaitForSeconds(180);
        MoneyPool.instance.RecycleMoney(this.gameObject);
    }

    public void SetNumber(int number)
    {
        this.number = number;
        // Only a coin given a value can be picked up, and pickup clears the flag so overlapping
        // triggers cannot pay twice.
        isGet = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(isGet == true && collision.tag == "Player")
        {
            PlayerController player = collision.GetComponent<PlayerController>();
            player.money += number;
            player.experience += number;
            isGet = false;
            MoneyPool.instance.RecycleMoney(this.gameObject);
        }
    }
}
