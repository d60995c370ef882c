/*
 * Each physics tick, chooses between attacking, chasing and idling from its distances to the
 * player and to its birth point. It then jumps and moves toward a waypoint supplied by the FindWay
 * component on the same object. Vector3.forward marks "no target"; waypoints built from nodes have
 * z 0, so they never equal it. Timers count fixed ticks of 0.02 each and advance only while
 * attacking or chasing.
 */
using UnityEngine;

public class AngryPig : Enemie
{
    private Node nextTarget;
    private Vector3 target;
    private bool isJumping;
    private bool isFindingPath;
    private bool isAtk;
    private bool isFollow;
    private Rigidbody2D rb;
    private FindWay findWay;
    private BoxCollider2D boxCollider;
    private Animator animator;
    private float leftPoint, rightPoint;
    private float pathTime;
    private float jumpTime;
    private float attackTime;
    private float distance;
    private RaycastHit2D hitInfo;

    private void OnEnable()
    {
        animator = GetComponent<Animator>();
        animator.SetBool("IsRun", false);
        animator.SetBool("IsWalk", true);
        rb = GetComponent<Rigidbody2D>();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        isJumping = false;
        isFindingPath = false;
        isAtk = false;
        isFollow = false;
        target = Vector3.forward;
    }

    void Start()
    {
        findWay = GetComponent<FindWay>();
        boxCollider = GetComponent<BoxCollider2D>();
        // Local x offsets of the box collider's two side edges, used as the origins of the ground
        // rays.
        leftPoint = boxCollider.offset.x + boxCollider.size.x / 2;
        rightPoint = boxCollider.offset.x - boxCollider.size.x / 2;
    }

    void FixedUpdate()
    {
        if (HP == 0)
        {
            rb.constraints = RigidbodyConstraints2D.None;
            Death();
            return;
        }
        IsGround();
        AnimatorHurt();
        distance = Vector3.Distance(transform.position, player.position);

        if (player != null && distance > unActiveRange)
        {
            UnActive();
        }

        isAtk = false;
        // 射线检测面对的方向是否有玩家
        var attackDirection = - new Vector3(transform.localScale.x, 0, 0);
        // The ray hits layers 6 and 7 and stops at the first collider, so a layer-7 tile between
        // enemy and player hides the player.
        hitInfo = Physics2D.Raycast(transform.position, attackDirection, atkRange, 1 << 7 | 1 << 6);
        // Straying beyond followRange from the birth point drops aggro; the searchRange branch
        // below can set it again in the same tick.
        if (Vector3.Distance(brithPoint.position, transform.position) > followRange)
        {
            isFollow = false;
        }

        if (!isJumping && distance <= atkRange && hitInfo && hitInfo.collider.gameObject.tag == "Player")
        {
            isFindingPath = false;
            isAtk = true;
        }
        // 距离玩家近,玩家获得仇恨
        else if (distance <= searchRange)
        {
            isFindingPath = true;
            isFollow = true;
        }
        // 已获得仇恨的玩家，追踪不受小野猪视野距离限制
        else if (isFollow)
        {
            isFindingPath = true;
        }
        else
        {
            isFindingPath = false;
            animator.SetBool("IsRun", false);
        }


        if (isAtk == false && isFindingPath == false)
        {
            target = Vector3.forward;
            animator.SetBool("IsWalk", false);
            animator.SetBool("IsRun", false);
            return;
        }

        // Timer runs after the idle return, so every cooldown freezes while the enemy is idle.
        Timer();

        if (isFindingPath)
        {
            FindTarget();
            if (target == Vector3.forward)
            {
                animator.SetBool("IsWalk", false);
                return;
            }

            if (!animator.GetBool("IsRun"))
            {
                animator.SetBool("IsWalk", true);
            }

            Jump();
            MoveToTarget();
        }

        if (isAtk)
        {
            Attack();
            if (target != Vector3.forward)
            {
                MoveToTarget();
            }
        }
    }
    // 空中移动、起跳、攻击控制
    private void Timer()
    {
        // A fixed 0.02 is added per call rather than Time.fixedDeltaTime, so the thresholds read
        // as seconds only at a 0.02 fixed timestep.
        pathTime += 0.02f;
        jumpTime += 0.02f;
        attackTime += 0.02f;
    }

    // 是否在地面上
    private void IsGround()
    {
        // Landing is checked only once a second has passed since the jump, so the takeoff itself
        // is not read as ground. A layer-7 hit within 1 unit under either edge ends the jump.
        if (jumpTime > 1f)
        {
            if (Physics2D.Raycast(transform.position + new Vector3(leftPoint, 0, 0), Vector3.down, 1f, 1 << 7) ||
                Physics2D.Raycast(transform.position + new Vector3(rightPoint, 0, 0), Vector3.down, 1f, 1 << 7))
            {
                isJumping = false;
            }
        }
    }

    // 动画部分
    private void AnimatorHurt()
    {
        if (isHurt)
        {
            animator.SetTrigger("IsHit");
            animator.SetBool("IsRun", true);
            isHurt = false;
        }
    }
    private void FindTarget()
    {
        if (isFindingPath)
        {
            // Re-plans when the waypoint is reached, when there is none, or every second. While in
            // the air it does not rebuild the path; it only advances along the old one.
            if (ArriveTarget(target, transform.position) || target == Vector3.forward || pathTime > 1f)
            {
                // 更新路径
                if (!isJumping)
                {
                    pathTime = 0f;
                    findWay.SetGroundPaths(transform.position, player.position);
                    // 如果之前没有路径
                    if (target == Vector3.forward)
                    {
                        // Clearing nextTarget makes GetNextTarget return the head of the fresh
                        // path instead of scanning for the nearest node.
                        nextTarget = null;
                    }
                }

                // 获取下一个路径点
                nextTarget = findWay.GetNextTarget(nextTarget, player.position);

                // 检查寻路代码是否出现异常
                if (nextTarget == null)
                {
                    target = Vector3.forward;
                }
                else
                {
                    target = new Vector3(nextTarget.gridX, nextTarget.gridY, 0);
                }

                // 动画翻转部分要特殊处理，冲向玩家时一直对着玩家
                if (attackTime > 0.5f)
                {
                    LookAt(target);
                }
            }
            // 避免第一次寻找路径失败导致停滞，玩家必须离怪物远处才能寻找到路径
            if (target == Vector3.forward)
            {
                target = player.transform.position;
                if (attackTime > 0.5f)
                {
                    LookAt(target);
                }
            }
        }
    }

    // 在发动冲锋时才攻击
    private void Attack()
    {
        // Fires at most every 5 seconds, and only while IsRun is set, which AnimatorHurt switches
        // on after a hit. Zeroing jumpTime blocks jumping for 3 seconds, and the target is
        // cleared.
        if (attackTime > 5f && animator.GetBool("IsRun"))
        {
            animator.SetTrigger("Attack");
            attackTime = 0f;
            jumpTime = 0f;
            target = Vector3.forward;
        }
    }

    // 地面起跳
    private void Jump()
    {
        // Requires the 3-second cooldown, the grounded state and a target more than 1 unit away.
        // It then jumps if DetectionRoadBlock(1f) is true, or if the target is at least 3.5 away
        // and more than 2 from the player.
        if (jumpTime > 3f && !isJumping && (Vector3.Distance(target, transform.position) > 1))
        {
            if (DetectionRoadBlock(1f) || (Vector3.Distance(target, transform.position) >= 3.5 && Vector3.Distance(target, player.position) > 2f))
            {
                var force = new Vector2(0f, jumpPower);
                rb.AddForce(force, ForceMode2D.Impulse);
                isJumping = true;
                jumpTime = 0f;
            }
        }
    }

    private void MoveToTarget()
    {
        if (isJumping)
        {
            if (jumpTime < 1f)
            {
                // In the air, steering toward the target lasts only for the first second after
                // takeoff, at 4 units per second.
                transform.position = Vector3.MoveTowards(transform.position, target, 4f * Time.deltaTime);
            }
        }
        else if (target.y - transform.position.y < 1f || Mathf.Abs(target.x - transform.position.x) > 0.4f)
        {
            // On the ground it walks, unless the target is at least 1 unit above and within 0.4
            // horizontally; in that case it stands still and leaves the climb to Jump.
            transform.position += LevelMove(movePower);
        }
    }

    // 死亡
    private void Death()
    {
        animator.SetTrigger("Death");
    }

    private void UnAttack()
    {
        target = player.transform.position;
        nextTarget = null;
    }
}
