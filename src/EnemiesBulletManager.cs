/*
 * Pools enemy bullets per prefab, with one list for each entry in bulletPrefabs. It fires even
 * fans from the list chosen by ChangeBulletPrefabs. GetBullet draws from the selected list and
 * grows it when every bullet in it is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemiesBulletManager : MonoBehaviour
{
    public static EnemiesBulletManager instance;
    public GameObject[] bulletPrefabs;
    private GameObject nowBulletPrefab;
    private int bulletNumber;
    private List<GameObject>[] bulletPool;
    public int poolSize = 10;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        bulletPool = new List<GameObject>[bulletPrefabs.Length];
        for (int i = 0; i < bulletPrefabs.Length; ++i)
        {
            bulletPool[i] = new List<GameObject>();
            for (int j = 0; j < poolSize; ++j)
            {
                GameObject bullet = Instantiate(bulletPrefabs[i], transform);
                bullet.SetActive(false);
                bulletPool[i].Add(bullet);
            }
        }

    }

    /// <summary>
    /// Selects both the list and the prefab used to grow it. nowBulletPrefab stays unset until this
    /// is called, while bulletNumber starts at 0.
    /// </summary>
    public void ChangeBulletPrefabs(int number)
    {
        nowBulletPrefab = bulletPrefabs[number];
        bulletNumber = number;
    }

    public GameObject GetBullet()
    {
        foreach (GameObject bullet in bulletPool[bulletNumber])
        {
            if (!bullet.activeInHierarchy)
            {
                bullet.SetActive(true);
                return bullet;
            }
        }
        GameObject newBullet = Instantiate(nowBulletPrefab, transform);
        newBullet.SetActive(true);
        bulletPool[bulletNumber].Add(newBullet);
        return newBullet;
    }

    public void RecycleBullet(GameObject bullet)
    {
        bullet.SetActive(false);
    }

    // 多子弹发射方式
    public void FireMultipleBullets(Transform transform, Vector3 direction, float angle, float number, float speed, float damage)
    {

        // The fan is even: bullet i is offset by i times this perpendicular. Example: number 3,
        // angle 0.2 and direction (1, 0) give i = -1, 0, 1 and travel along (1, -0.2), (1, 0) and
        // (1, 0.2), normalized.
        Vector3 right = new Vector3(direction.y, -direction.x, 0) * angle;
        // number is cast to int before halving; 3 gives i from -1 up to ceil(1.5) = 2, exclusive.
        for (int i = -(int)number / 2; i < Mathf.Ceil(number / 2.0f); i++)
        {
            GameObject bullet = GetBullet();
            bullet.transform.position = transform.position;
            bullet.transform.up = -direction + right * i;
            bullet.GetComponent<Rigidbody2D>().velocity = -bullet.transform.up.normalized * speed;
            var attribute = bullet.GetComponent<EnemiesBullet>();
            if (attribute != null)
            {
                attribute.damage = damage;
            }
            
        }
    }
}
