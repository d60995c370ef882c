/*
 * Runs a small pathfinding enemy. OnEnable resets its state and throws the body with a random
 * impulse. Each physics tick, FixedUpdate decides from the distances to the player and to
 * brithPoint whether to chase. While chasing, FindTarget asks FindWay for the next grid node and
 * falls back to the player's position; Jump clears obstacles or long gaps, and MoveToTarget walks
 * or slides toward the target. Vector3.forward marks "no target" between these steps, and Split
 * spawns two more enemies through EnemiesPool.
 */
using UnityEngine;

public class Rock : Enemie
{
    private Node nextTarget;
    private Vector3 target;         // 寻找的目标
    private bool isJumping;         // 跳跃中
    private bool isFindingPath;     // 是否在寻找路径中
    private bool isFollow;          // 是否超出追踪距离
    private Rigidbody2D rb;
    private FindWay findWay;
    private BoxCollider2D boxCollider;
    private Animator animator;

    private float leftPoint;        // 左检测点
    private float rightPoint;       // 右检测点
    private float pathTime;         // 寻找路径重寻时间 用于预防途中障碍物放置
    private float jumpTime;         // 跳跃个体攻击冷却
    private float distance;           //玩家距离
    /// <summary>
    /// Runs on each enable, before Start the first time, so every enable starts from the same flags
    /// and an unrotated Rigidbody.
    /// </summary>
    private void OnEnable()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        isJumping = false;
        isFindingPath = false;
        isFollow = false;
        target = Vector3.forward;
        // 石头初始动画 给一个向上的力和左右扰动
        Vector2 randomVector = new Vector2(Random.Range(-4, 4), Random.Range(1, 3));
        rb.AddForce(randomVector, ForceMode2D.Impulse);
    }
    new void Start()
    {
        findWay = GetComponent<FindWay>();
        boxCollider = GetComponent<BoxCollider2D>();
        leftPoint = boxCollider.offset.x + boxCollider.size.x / 2;
        rightPoint = boxCollider.offset.x - boxCollider.size.x / 2;
        animator = GetComponent<Animator>();
        target = Vector3.forward;
    }

    private void FixedUpdate()
    {
        // At HP 0 the rest of the tick is skipped, and Death is triggered again on every tick.
        if (HP == 0)//死亡
        {
            rb.constraints = RigidbodyConstraints2D.None;
            Death();
            return;
        }
        IsGround();

        AnimatorHurt();//播放动画受伤

        distance = Vector3.Distance(transform.position, player.position);
        if (player != null && distance > unActiveRange)//脱战
        {
            UnActive();
        }

        // Leaving followRange from brithPoint drops the follow flag and stops the chase.
        if (Vector3.Distance(brithPoint.position, transform.position) > followRange)
        {
            isFollow = false;
            isFindingPath = false;
        }
        else if (distance <= searchRange)
        {
            // Entering searchRange starts the chase and sets isFollow. The isFollow branch keeps
            // the chase going after the player leaves searchRange, until the followRange leash
            // from brithPoint ends it.
            isFindingPath = true;
            isFollow = true;
        }
        else if (isFollow)
        {
            isFindingPath = true;
        }
        else
        {
            isFindingPath = false;
            animator.SetBool("IsRun", false);
        }
        // When not chasing, the tick returns before Timer, so pathTime and jumpTime pause while it
        // waits.
        if (!isFindingPath)
        {
            target = Vector3.forward;
            return;
        }
        Timer();

        if (isFindingPath)//在寻敌状态
        {
            FindTarget();
            if (target == Vector3.forward)
            {
                animator.SetBool("IsRun", false);
            }
            else
            {
                animator.SetBool("IsRun", true);
            }
            // Jump runs before MoveToTarget, so a jump started this tick already moves toward the
            // target in the same tick.
            Jump();
            MoveToTarget();
        }
    }

    /// <summary>
    ///  一般计时器
    /// </summary>
    void Timer()
    {
        // Counters advance 0.02 per chasing tick only.
        pathTime += 0.02f;
        jumpTime += 0.02f;
    }
    /// <summary>
    /// 跳跃判断器
    /// </summary>
    void IsGround()
    {
        // The first second after takeoff is ignored; after that, a 1-unit ray from either edge on
        // mask 128 ends the jump.
        if (jumpTime > 1)
        {
            if (Physics2D.Raycast(transform.position + new Vector3(leftPoint, 0, 0), Vector3.down, 1f, 128)
            || Physics2D.Raycast(transform.position + new Vector3(rightPoint, 0, 0), Vector3.down, 1f, 128))
            {
                isJumping = false;
            }
        }
    }
    /// <summary>
    /// 动画判断器
    /// </summary>
    void AnimatorHurt()
    {
        if (isHurt)  //角色受伤标志
        {
            // 播放受伤动画
            animator.SetTrigger("IsHit");
            isHurt = false;
        }
    }

    /// <summary>
    /// 目标控制器，不在下方执行
    /// </summary>
    void FindTarget()
    {
        if (isFindingPath)
        {
            // 如果到达目标或者目标为foward代替没有寻路/寻路时间长则 重寻路
            if (ArriveTarget(target, transform.position) || target == Vector3.forward || pathTime > 1f)
            {
                // 当在地面上时所有培塔方式都可用
                if (!isJumping)
                {
                    // Re-planning happens only on the ground. In the air it still asks
                    // GetNextTarget for a node from the existing path.
                    pathTime = 0;
                    findWay.SetGroundPaths(transform.position, player.position);
                    if (target == Vector3.forward)
                    {
                        // With no current target, null is passed to GetNextTarget instead of the
                        // previous node.
                        nextTarget = null;
                    }
                }

                // 获取下一个目标
                nextTarget = findWay.GetNextTarget(nextTarget, player.position);
                if (nextTarget == null)
                {
                    target = Vector3.forward;
                }
                else
                {
                    // The node's grid coordinates become the target with z 0, so they can never
                    // equal the (0,0,1) marker.
                    target = new Vector3(nextTarget.gridX, nextTarget.gridY, 0);
                }
                LookAt(target);
            }

            // 如果还是不行 则以玩家坐标为目标
            if (target == Vector3.forward)
            {
                // Fallback when no node is available: head straight for the player.
                target = player.transform.position;
                LookAt(target);
            }
        }
    }
    void Jump()
    {
        // 石头的弹跳会抖动 跳跃会多点 所以被设置为独立的动作 且向上只有2格距离
        if (jumpTime > 3f && !isJumping && Vector3.Distance(target, transform.position) > 1f)
        {
            // 当目前需要到达位置时有障碍物 或者距离超过2格且超过玩家时才会跳跃
            if (DetectionRoadBlock(1) || Vector3.Distance(target, transform.position) >= 3.5f && Vector3.Distance(target, player.position) > 2f)
            {
                // Example: a target 4 units away and 3 from the player triggers a jump. A target 4
                // away but within 2 of the player does so only if DetectionRoadBlock(1) reports a
                // block.
                Vector2 jumpVelocity = new Vector2(0, jumpPower);
                rb.AddForce(jumpVelocity, ForceMode2D.Impulse);
                isJumping = true;
                jumpTime = 0;
            }
        }
    }
    void MoveToTarget()
    {
        // 跳跃时根本不受重力影响 只受来自target方向的移动
        if (isJumping)
        {

            if (jumpTime < 1f)
            {
                // During the first second of a jump it moves straight at the target at 4 units per
                // second (Time.deltaTime inside FixedUpdate is the fixed step). After that it only
                // falls until IsGround clears isJumping.
                transform.position = Vector3.MoveTowards(transform.position, target, 4f * Time.deltaTime);
            }
        }
        else
        {
            if (target.y - transform.position.y < 1f || Mathf.Abs(target.x - transform.position.x) > 0.4f)
            {
                // Walks unless the target is nearly overhead (1 up and within 0.4 across).
                transform.position += LevelMove(movePower);
            }
        }
    }
    void Death()
    {
        animator.SetTrigger("Death");
    }

    void Split()
    {
        // Selects pool entry 7, then starts the pool's CreateEnemies coroutine for two, passing
        // this transform.
        EnemiesPool.instance.SetNowEnemie(7);
        StartCoroutine(EnemiesPool.instance.CreateEnemies(transform, 2));
    }
}
