/*
 * Handles hits for a pooled player bullet. A Ground-tagged collider returns it to BulletManager.
 * An Enemie or Boss takes its damage and a unit impulse along the bullet's right axis, and then
 * the bullet is returned. Other tags let it pass.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float damage;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Ground")
        {
            BulletManager.instance.RecycleBullet(gameObject);
            return;
        }
        if (collision.gameObject.tag == "Enemie" || collision.gameObject.tag == "Boss")
        {
            collision.GetComponent<Enemie>().Hurt(damage);
            var rigidbody = collision.GetComponent<Rigidbody2D>();
            if (rigidbody != null)
            {
                Vector2 direction = transform.right.normalized;
                rigidbody.AddForce(direction, ForceMode2D.Impulse);
            }
            BulletManager.instance.RecycleBullet(gameObject);
        }
    }

    // 越界销毁子弹
    private void OnBecameInvisible()
    {
        BulletManager.instance.RecycleBullet(gameObject);
    }
}
