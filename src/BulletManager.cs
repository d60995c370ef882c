/*
 * Keeps a growing pool of player bullets and fires spreads from it. Awake registers the singleton
 * and prewarms poolSize inactive copies. GetBullet hands out the first inactive bullet or
 * instantiates a new one and keeps it, so the pool never shrinks. RecycleBullet only deactivates.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletManager : MonoBehaviour
{
    public static BulletManager instance;
    public GameObject bulletPrefab;
    private List<GameObject> bulletPool;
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

        bulletPool = new List<GameObject>();
        for (int i = 0; i < poolSize; ++i)
        {
            GameObject bullet = Instantiate(bulletPrefab, transform);
            bullet.SetActive(false);
            bulletPool.Add(bullet);
        }

    }

    public GameObject GetBullet()
    {
        foreach(GameObject bullet in bulletPool)
        {
            if (!bullet.activeInHierarchy)
            {
                bullet.SetActive(true);
                return bullet;
            }
        }
        GameObject newBullet = Instantiate(bulletPrefab, transform);
        newBullet.SetActive(true);
        bulletPool.Add(newBullet);
        return newBullet;
    }

    public void RecycleBullet(GameObject bullet)
    {
        bullet.SetActive(false);
    }

    public void FireMultipleBullets(Transform transform, Gun attribute)
    {
        
        // Perpendicular to the muzzle's right axis, scaled by the scattering range. Each bullet
        // gets a random fraction of it between -1 and 1, so the loop index plays no part in the
        // spread.
        Vector3 right = new Vector3(transform.right.y, - transform.right.x, 0) * attribute.GetScatteringRange();
        // Runs GetAmount times: for 5, i goes from -2 to 2; for 4, from -2 to 1.
        for (int i = - attribute.GetAmount() / 2; i < Mathf.Ceil(attribute.GetAmount() / 2.0f); i++)
        {
            GameObject bullet = GetBullet();
            bullet.transform.position = transform.position;
            bullet.transform.right = transform.right + right * Random.Range(-1.0f, 1.0f);
            bullet.GetComponent<Rigidbody2D>().velocity = bullet.transform.right.normalized * attribute.GetBulletSpeed();
            bullet.GetComponent<Bullet>().damage = attribute.GetDamage();
        }
    }
}
