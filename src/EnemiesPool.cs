/*
 * A singleton pool with one list per enemy prefab, each filled with poolSize inactive copies on
 * Start. SetNowEnemie chooses the prefab list. CreateEnemies then spawns the requested number at a
 * transform, 0.2 seconds apart, through GetEnemie. GetEnemie reuses an inactive object or
 * instantiates a new one and appends it. Pooled roots are parents of the object carrying Enemie:
 * setup uses GetComponentInChildren, and recycling deactivates the parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemiesPool : MonoBehaviour
{
    public static EnemiesPool instance;
    public GameObject[] enemiesPrefabs;
    GameObject nowPrefab;
    int prefabsNumber;

    List<GameObject>[] enemiesPool;
    public int poolSize;
    public Transform player;
    Transform enemieTransform;
    
    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        enemiesPool = new List<GameObject>[enemiesPrefabs.Length];
        for (int i = 0; i < enemiesPrefabs.Length; i++)
        {
            enemiesPool[i] = new List<GameObject>();
            for (int j = 0; j < poolSize; j++)
            {
                GameObject obj = Instantiate(enemiesPrefabs[i], transform);
                obj.SetActive(false);
                enemiesPool[i].Add(obj);
            }
        }
    }

    public void SetNowEnemie(int number)
    {
        prefabsNumber = number;
        nowPrefab = enemiesPrefabs[number];
    }

    GameObject GetEnemie()
    {
        // The first inactive object is reused. HP, player, position and upright orientation are
        // reset on the child before the root is activated.
        foreach (GameObject obj in enemiesPool[prefabsNumber])
        {
            if (!obj.activeInHierarchy)
            {
                Enemie enemie = obj.GetComponentInChildren<Enemie>();

                obj.transform.position = enemieTransform.position;
                enemie.HP = enemie.maxHp;
                enemie.player = player;
                enemie.transform.position = enemieTransform.position;
                enemie.transform.up = Vector3.up;
                obj.SetActive(true);
                return obj;
            }
        }

        // When every pooled object is in use, the list grows by one.
        GameObject newObj = Instantiate(nowPrefab, transform);
        newObj.transform.position = enemieTransform.position;

        Enemie newEnemie = newObj.GetComponentInChildren<Enemie>();
        newEnemie.player = player;
        newEnemie.transform.position = enemieTransform.position;
        newEnemie.transform.up = Vector3.up;
        newObj.SetActive(true);
        enemiesPool[prefabsNumber].Add(newObj);
        return newObj;
    }

    public void RecycleEnemie( GameObject enemie)
    {
        enemie.transform.parent.gameObject.SetActive(false);
    }

    public IEnumerator CreateEnemies(Transform transform,int number ,EnemiesBirth enemiesBirth = null)
    {
        // The spawn point is kept in a field because GetEnemie takes no arguments.
        enemieTransform = transform;
        for (int i = 0; i < number; i++)
        {
            GameObject enemie = GetEnemie();
            // Each spawned enemy is handed to enemiesBirth in turn, so it ends up tracking the
            // last one.
            if (enemiesBirth!= null)
            {
                enemiesBirth.SetEnemie(enemie);
            }
            yield return new WaitForSeconds(0.2f);
        }

        StopCoroutine("CreateEnemies");
    }

}
