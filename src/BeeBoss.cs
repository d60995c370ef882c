/*
 * A boss that does nothing until it is marked active. After that, each physics step advances its
 * timers, makes a decision keyed on the animator state and applies contact damage. The animator
 * bool IsIdle is the shared switch: starting a sprint or attack clears it, and the boss sets it
 * back once the player is within searchRange. While idle with line of sight, the boss picks, in
 * order, a sprint, a melee attack, a move to one of reentrantPosition, or a climb and creep toward
 * its target. After 30 seconds of counted time it rests until ActionHurt ends the rest.
 * Vector3.forward in target marks "no target".
 */
using UnityEngine;

public class BeeBoss : Enemie
{
    /// <summary>
    /// The boss sprints only when the player is within this many units.
    /// </summary>
    private float sprintDis = 10;

    Vector3 nextTarget;
    Vector3 target;
    Rigidbody2D rb;
    Animator animator;
    RectangleAttack rectangleAttack;

    float attackTime;
    float sprintTime;
    float collisionHurtTime;
    float hurtTime;
    float restTime;
    bool isRest;

    bool isMove;
    float moveTime;

    float reentrantTime;
    public Transform[] reentrantPosition;
    bool isReentrant;

    Transform muzzle;

    float distance;
    Vector3 direction;
    RaycastHit2D hitInfo;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rectangleAttack = GetComponent<RectangleAttack>();
        animator = GetComponent<Animator>();
        muzzle = transform.Find("muzzle");

        target = Vector3.forward;

        animator.SetBool("IsIdle", true);
    }

    private void FixedUpdate()
    {
        // While inactive, the timers stop too, so cooldowns resume where they were once
        // SetNowActive(true) is called.
        if (!GetNowActive())
        {
            return;
        }

        if (HP == 0)
        {
            rb.constraints = RigidbodyConstraints2D.None;
            Death();
            return;
        }

        AnimatorHurt();

        //¼ÆÊ±
        Timer();

        //¶¯»­ÇÐ»»
        AnimationController();

        ActionHurt();
    }

    void Timer()
    {
        attackTime += 0.02f;
        sprintTime += 0.02f;
        collisionHurtTime += 0.02f;
        hurtTime += 0.02f;
        restTime += 0.02f;

        moveTime += 0.02f;
        reentrantTime += 0.02f;
    }

    /// <summary>
    /// The hit animation plays at most once per 0.5 counted seconds. isHurt is cleared either way,
    /// so hits in between show no animation.
    /// </summary>
    void AnimatorHurt()
    {
        if (isHurt)
        {
            if (hurtTime > 0.5f)
            {
                animator.SetBool("IsHit", true);
                hurtTime = 0;
            }
            isHurt = false;
        }
    }

    void AnimationController()
    {
        distance = Vector3.Distance(transform.position, player.position);
        if (player != null && distance > unActiveRange)
        {
            UnActive();
        }

        direction = player.position - transform.position;
        hitInfo = Physics2D.Raycast(transform.position, direction, atkRange, 1 << 6 | 1 << 7);

        // No decision is made during Sprint. The dash itself is moved in ActionHurt.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Sprint"))
        {
            return;
        }

        //½øÈëÐÝÏ¢×´Ì¬
        if (animator.GetBool("IsIdle"))
        {
            // restTime also gains 0.1 in ActionHurt while the boss is out of Idle, so busy phases
            // bring the rest sooner than 30 plain seconds.
            if (restTime > 30)
            {
                isRest = true;

                restTime = 0;
                return;
            }
            // While resting the boss takes no decision and does not move.
            if (isRest)
            {
                return;
            }

            //¹¥»÷¡¢³å´Ì¡¢×·»÷×´Ì¬×ªÒÆ
            if (hitInfo && hitInfo.collider.gameObject.tag == "Player")
            {
                // A sprint needs more than 12 counted seconds since the last one and the player
                // within sprintDis. The boss faces its previous target, stores the player's
                // current position in nextTarget as the dash end point, and clears
                // rectangleAttack's hit list so the dash can hit again.
                if (sprintTime > 12 && distance <= sprintDis)
                {
                    LookAt(target);
                    nextTarget = player.position;
                    target = Vector3.forward;
                    rectangleAttack.cleanAlreadyEnemys();
                    animator.SetTrigger("Sprint");
                    animator.SetBool("IsIdle", false);
                    sprintTime = 0;
                }
                else if (attackTime > 7 && distance <= atkRange)
                {
                    // The boss only starts a melee attack when no sprint is possible. Like the
                    // sprint, it clears target so that it is set afresh afterwards.
                    LookAt(target);
                    target = Vector3.forward;
                    animator.SetTrigger("IsAttack");
                    animator.SetBool("IsIdle", false);
                    attackTime = 0;
                }
                else if (target != Vector3.forward)
                {
                    // After 10 counted seconds, the boss picks one of reentrantPosition[0..4],
                    // which needs at least five entries because Random.Range's int upper bound is
                    // exclusive. It moves there until reentrantTime passes 15, then resets both
                    // the timer and the flag.
                    if (reentrantTime > 10)
                    {
                        if (!isReentrant)
                        {
                            isReentrant = true;
                            int index = Random.Range(0, 5);
                            target = reentrantPosition[index].position;
                        }
                        else if (isReentrant && reentrantTime > 15)
                        {
                            reentrantTime = 0;
                            isReentrant = false;
                        }
                    }
                    else if (!isMove && transform.position.y - player.position.y < atkRange / 3 &&
                        !Physics2D.Raycast(transform.position, Vector2.up, 1, 1 << 7))
                    {
                        // The boss climbs at half speed when it is less than atkRange/3 above the
                        // player and has no layer 7 collider within 1 unit overhead.
                        transform.position += Vector3.up * movePower / 2 * Time.deltaTime;
                    }
                    else
                    {
                        // Creeping alternates between two phases. It runs for up to 3 counted
                        // seconds, or stops earlier once the player is within sprintDis. Then it
                        // pauses until moveTime passes 5. Example: moving starts, and at moveTime
                        // 3.02 it stops; 5 seconds later it moves again.
                        if (isMove && (moveTime > 3 || distance < sprintDis))
                        {
                            isMove = false;
                            moveTime = 0;
                        }
                        else if (moveTime > 5)
                        {
                            isMove = true;
                            moveTime = 0;
                        }
                    }

                    // The boss moves only while relocating or in the creep phase; otherwise it
                    // holds position.
                    if (isReentrant || isMove)
                    {
                        MoveToTarget(target);
                    }
                }
            }
            else if (distance < searchRange)
            {
                // Without line of sight but within searchRange, the boss heads for its stored
                // target.
                MoveToTarget(target);
            }
        }
        else
        {
            // After a sprint or attack, the boss returns to the idle decision loop once the player
            // is within searchRange.
            if (distance < searchRange)
            {
                animator.SetBool("IsIdle", true);
            }
        }
    }

    /// <summary>
    /// In Idle, the boss deals 1 contact damage every 0.5 counted seconds, and a rest ends once
    /// restTime passes 3. Outside Idle, each check during Sprint deals 3 damage and advances the
    /// dash toward nextTarget.
    /// </summary>
    void ActionHurt()
    {
        //ÐÝÏ¢×´Ì¬
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            if (isRest && restTime > 3)
            {
                isRest = false;
                restTime = 0;
            }
            if (collisionHurtTime > 0.5f)
            {
                rectangleAttack.Attack(1);
                rectangleAttack.cleanAlreadyEnemys();
                collisionHurtTime = 0;
            }
        }
        else if (collisionHurtTime > 0.02f)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Sprint"))
            {
                rectangleAttack.Attack(3);
                MoveToTarget(nextTarget);
            }
            collisionHurtTime = 0;
            // This is the extra rest accumulation referred to in AnimationController.
            restTime += 0.1f;
        }
    }

    //ÒÆ¶¯
    void MoveToTarget(Vector3 target)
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
        target = player.transform.position;
    }

    /// <summary>
    /// Clears the IsHit flag that AnimatorHurt sets.
    /// </summary>
    void endHurt()
    {
        animator.SetBool("IsHit", false);
    }

    //ˆ«Âö¹¥»÷
    void Spine()
    {
        // Selects bullet prefab 3, then fires from the muzzle along the latest direction.
        EnemiesBulletManager.instance.ChangeBulletPrefabs(3);
        EnemiesBulletManager.instance.FireMultipleBullets(muzzle, direction, 0.5f, 3, 15, 2);
    }
}
