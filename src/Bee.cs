/*
 * A flying enemy that, on each physics step, chooses from its distance to the player and to its
 * spawn point whether to chase, shoot or stay idle, and then acts. FixedUpdate sets isFindingPath
 * and isAtk. FindTarget asks FindWay for the next grid node, MoveToTarget steps toward it, and
 * Attack fires the animator trigger on a cooldown. A target equal to Vector3.forward means "no
 * current target"; several methods test for it and reset to it.
 */
using UnityEngine;

public class Bee : Enemie
{
    Node nextTarget;
    Vector3 target;
    bool isFindingPath;
    bool isAtk;
    Rigidbody2D rb;
    FindWay findWay;
    Animator animator;

    float pathTime;
    float attackTime;

    float distance;
    Vector3 direction;
    Transform muzzle;
    RaycastHit2D hitInfo;

    /// <summary>
    /// Runs on every activation, including reuse from the pool, so a recycled bee always starts
    /// without a target.
    /// </summary>
    void OnEnable()
    {
        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        target = Vector3.forward;
    }

    void Start()
    {
        findWay = GetComponent<FindWay>();
        muzzle = transform.Find("muzzle");
    }

    void FixedUpdate()
    {
        // Once HP is 0, rotation is unfrozen and the death trigger is set on every step, and none
        // of the chase or attack logic below runs.
        if (HP == 0)
        {
            rb.constraints = RigidbodyConstraints2D.None;
            Death();
            return;
        }

        AnimatorHurt();

        distance = Vector3.Distance(transform.position, player.position);
        if (player != null && distance > unActiveRange)
        {
            UnActive();
        }

        // Cleared each step, so the attack state holds only while this step's checks pass.
        isAtk = false;
        direction = player.position - transform.position;
        // Only the first collider on layer 6 or 7 within atkRange is returned, so the tag check
        // below passes only when nothing on those layers stands between the bee and the player.
        hitInfo = Physics2D.Raycast(transform.position, direction, atkRange, 1 << 6 | 1 << 7);

        // Leaving followRange from the spawn point stops pathing and attacking.
        if (Vector3.Distance(brithPoint.position, transform.position) > followRange)
        {
            isFindingPath = false;
        }
        else if (distance <= atkRange && hitInfo && hitInfo.collider.gameObject.tag == "Player")
        {
            // The attack branch is tested before the search branch, so a bee in range with a clear
            // line stops pathing and hovers.
            isFindingPath = false;
            isAtk = true;
        }
        else if (distance <= searchRange)
        {
            isFindingPath = true;
        }
        else
        {
            isFindingPath = false;
        }

        if (isAtk || isFindingPath)
        {
            //¼ÆÊ±
            Timer();
            //ÒÆ¶¯
            if (isFindingPath)
            {
                FindTarget();
                MoveToTarget();
            }
            //¹¥»÷
            if (isAtk)
            {
                Attack();

                // While attacking with a target set, the bee climbs at half speed if it is less
                // than atkRange/2 above the player and has no layer 7 collider within 1 unit
                // overhead. Otherwise it drifts sideways the way it faces. Example: atkRange 6 and
                // 2 units above the player gives 2 < 3, so it climbs.
                if (target != Vector3.forward)
                {
                    if (transform.position.y - player.position.y < atkRange / 2 && !Physics2D.Raycast(transform.position, Vector2.up, 1, 1 << 7))
                    {
                        transform.position += Vector3.up * movePower / 2 * Time.deltaTime;
                    }
                    else
                    {
                        transform.position += LevelMove(movePower / 2);
                    }
                }
            }
        }
        else
        {
            // Dropping both states clears the target, so the next chase replans from scratch.
            target = Vector3.forward;
        }
    }

    void Timer()
    {
        // Each call adds 0.02, and it runs only while chasing or attacking, so both counters pause
        // while idle.
        pathTime += 0.02f;
        attackTime += 0.02f;
    }

    void AnimatorHurt()
    {
        if (isHurt)
        {
            animator.SetTrigger("IsHit");
            isHurt = false;
        }
    }

    void FindTarget()
    {
        if (isFindingPath)
        {
            // The bee replans when it is within 0.2 of its node, when it has no target, or once
            // pathTime passes 1, which takes about 50 counted steps.
            if (ArriveTarget(target, transform.position) || target == Vector3.forward || pathTime > 1)
            {
                pathTime = 0;
                findWay.SetFlyPaths(transform.position, player.position);
                // Without a current target, the search restarts from no node instead of continuing
                // from a stale one.
                if (target == Vector3.forward)
                {
                    nextTarget = null;
                }
                nextTarget = findWay.GetNextTarget(nextTarget, player.position);
                if (nextTarget == null)
                {
                    target = Vector3.forward;
                }
                else
                {
                    target = new Vector3(nextTarget.gridX, nextTarget.gridY, 0);
                }

                LookAt(target);
            }

            // When pathfinding yields no node, the bee falls back to flying straight at the
            // player.
            if (target == Vector3.forward)
            {
                target = player.transform.position;
                LookAt(target);
            }
        }
    }

    void Attack()
    {
        // The cooldown needs attackTime above 5, about 250 counted steps. Clearing target makes
        // the bee replan after the shot.
        if (attackTime > 5)
        {
            animator.SetTrigger("Attack");
            attackTime = 0;
            target = Vector3.forward;
        }
    }

    void MoveToTarget()
    {
        transform.position = Vector3.MoveTowards(transform.position,
            target, movePower * Time.deltaTime);
    }

    void Death()
    {
        animator.SetTrigger("Death");
    }

    void UnAttack()
    {
        // Aims the bee at the player's position at the moment of the call.
        target = player.transform.position;
    }

    //ˆ«Âö¹¥»÷
    void Spine()
    {
        // Selects bullet prefab 0, then fires from the muzzle along the direction computed in the
        // latest FixedUpdate.
        EnemiesBulletManager.instance.ChangeBulletPrefabs(0);
        EnemiesBulletManager.instance.FireMultipleBullets(muzzle, direction, 0, 1, 10 ,1);
    }
}
