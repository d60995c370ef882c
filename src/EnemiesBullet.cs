/*
 * Handles hits for a pooled enemy projectile. A Ground-tagged collider returns it to
 * EnemiesBulletManager. A Player-tagged target takes its damage and a unit impulse along the
 * bullet's right axis before it is recycled. Leaving the view of every camera recycles it too.
 */
using UnityEngine;

public class EnemiesBullet : MonoBehaviour
{
    public float damage;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Ground")
        {
            EnemiesBulletManager.instance.RecycleBullet(gameObject);
            return;
        }

        if (collision.gameObject.tag == "Player")
        {
            PlayerController player = collision.GetComponent<PlayerController>();
            Rigidbody2D rigidbody = collision.GetComponent<Rigidbody2D>();
            player.Hurt(damage);
            Vector2 direction = transform.right.normalized;
            rigidbody.AddForce(direction, ForceMode2D.Impulse);

            EnemiesBulletManager.instance.RecycleBullet(gameObject);
        }
    }

    // 越界销毁子弹
    private void OnBecameInvisible()
    {
        EnemiesBulletManager.instance.RecycleBullet(gameObject);
    }
}
