/*
 * A flying enemy that paths toward the player like Bee, but fires from a distance band between
 * atkRange and maxAtkRange and fades in and out of sight. While chasing, Disappear is triggered
 * after 15 counted seconds. Once ChangeSpriteRenderer sets DisIdle and the sprite's alpha reaches
 * 0, Appear follows after 8 more. On death it keeps shrinking on every step. Vector3.forward in
 * target marks "no target".
 */
using UnityEngine;

public class Ghost : Enemie
{
    public float maxAtkRange;

    Node nextTarget;
    Vector3 target;
    bool isFindingPath;
    bool isAtk;
    Rigidbody2D rb;
    FindWay findWay;
    Animator animator;
    SpriteRenderer spriteRenderer;

    float pathTime;
    float attackTime;

    float cloakingTime;

    float distance;
    Vector3 direction;
    Transform muzzle;
    RaycastHit2D hitInfo;

    private void OnEnable()
    {
        // Restores the scale that the death shrink reduces, since pooled ghosts are reused.
        transform.localScale = new Vector3(1, 1, 1);

        rb = GetComponent<Rigidbody2D>();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;

        isFindingPath = false;
        isAtk = false;

        target = Vector3.forward;
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        findWay = GetComponent<FindWay>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        muzzle = transform.Find("muzzle");
    }

    private void FixedUpdate()
    {
        if (HP == 0)
        {
            rb.constraints = RigidbodyConstraints2D.None;
            Death();
            // Both axes shrink by 0.02 per step, and x is made positive. Example: from scale 1, x
            // and y reach 0 after 50 steps.
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) - 0.02f , transform.localScale.y - 0.02f, 1);
            return;
        }

        AnimatorHurt();
        distance = Vector3.Distance(transform.position, player.position);
        if (player != null && distance > unActiveRange)
        {
            UnActive();
        }
        isAtk = false;

        direction = player.position - transform.position;
        // The ray reaches maxAtkRange because shots are allowed up to that distance.
        hitInfo = Physics2D.Raycast(transform.position, direction, maxAtkRange, 1 << 6 | 1 << 7);

        if (Vector3.Distance(brithPoint.position, transform.position) > followRange)
        {
            isFindingPath = false;
        }
        else if (attackTime > 5 && distance >= atkRange && distance <= maxAtkRange && hitInfo && hitInfo.collider.gameObject.tag == "Player")
        {
            isAtk = true;
            isFindingPath = true;
        }
        else if (distance <= searchRange && !animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
        {
            isFindingPath = true;
        }
        else
        {
            isFindingPath = false;
        }

        if (isAtk || isFindingPath)
        {
            //јЖК±
            Timer();

            //ТЖ¶Ї
            if (isFindingPath)
            {
                FindTarget();
                MoveToTarget();
            }
            //№Ө»÷
            if (isAtk)
            {
                Attack();
            }

            // The reappear branch requires DisIdle and an alpha of exactly 0, so the fade must
            // complete before the 8 second wait counts.
            if (!animator.GetBool("DisIdle") && cloakingTime > 15)
            {
                animator.SetTrigger("Disappear");
                cloakingTime = 0;
            }
            else if (animator.GetBool("DisIdle") && spriteRenderer.color.a == 0 && cloakingTime > 8)//¶ЕІШК±јд8s
            {
                animator.SetBool("DisIdle", false);
                animator.SetTrigger("Appear");
                cloakingTime = 0;
            }
        }
        else
        {
            target = Vector3.forward;
        }
    }


    void Timer()
    {
        pathTime += 0.02f;
        attackTime += 0.02f;
        cloakingTime += 0.02f;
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
            if (ArriveTarget(target, transform.position) || target == Vector3.forward || pathTime > 1)
            {
                pathTime = 0;
                findWay.SetFlyPaths(transform.position, player.position);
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

            if (target == Vector3.forward)
            {
                target = player.transform.position;
                LookAt(target);
            }
        }
    }

    void Attack()
    {
        // There is no cooldown check here; FixedUpdate already requires attackTime above 5.
        animator.SetTrigger("Attack");
        attackTime = 0;
        target = Vector3.forward;
    }

    void MoveToTarget()
    {
        transform.position = Vector3.MoveTowards(transform.position,
            target, movePower * Time.deltaTime);
    }

    void Death()
    {
        // Re-enables the renderer so the death animation is visible even if it was turned off.
        spriteRenderer.enabled = true;
        animator.SetTrigger("Death");
    }

    //ДатП№ҐЧч
    void GhostFire()
    {
        // Selects bullet prefab 1, then fires from the muzzle along the latest direction.
        EnemiesBulletManager.instance.ChangeBulletPrefabs(1);
        EnemiesBulletManager.instance.FireMultipleBullets(muzzle, direction, 0, 1, 20, 2);
    }

    void ChangeSpriteRenderer()
    {
        // Sets the flag that the reappear branch in FixedUpdate waits for.
        animator.SetBool("DisIdle", true);
    }
    
}
