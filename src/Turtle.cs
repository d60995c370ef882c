/*
 * Runs a shelled enemy that alternates between chasing and shooting. Each tick, FixedUpdate picks
 * attack, chase or rest from the distances to brithPoint and the player and from a forward ray. It
 * swaps the main capsule collider against the child Shell collider to mark whether the turtle is
 * outside or inside its shell. Timer counts attackTime only inside the shell and shellTime only
 * outside: about 10 s inside allows an attack, which brings it out, and 15 s of chasing outside
 * sends it back in. Chasing uses FindWay nodes, jumps and walking, and Spine fires bullets through
 * EnemiesBulletManager in turn from the muzzle array.
 */
using UnityEngine;

public class Turtle : Enemie
{
    private Node nextTarget;
    private Vector3 target;         // 寻找的目标
    private bool isJumping;         // 跳跃中
    private bool isFindingPath;     // 是否在寻找路径中
    private bool isAtk;             // 是否正在攻击
    private bool isFollow;          // 是否超出追踪距离
    /// <summary>
    /// Set on enable and by each retreat into the shell. FixedUpdate uses it to fire Idle_2 at most
    /// once per setting.
    /// </summary>
    private bool HaveShellIdle = true; // 初始状态是否为此状态
    private Rigidbody2D rb;
    private FindWay findWay;        // 寻路器
    private CapsuleCollider2D capsuleCollider;
    private CapsuleCollider2D childCapsuleCollider; // 绑定在孩子身上用于检测站立碰撞
    private Animator animator;

    private float leftPoint;        // 左检测点
    /// <summary>
    /// Third ground-ray origin, halfway between the two edges.
    /// </summary>
    private float midPoint;         // 中检测点
    private float rightPoint;       // 右检测点
    private float pathTime;         // 寻找路径重寻时间 用于预防途中障碍物放置
    private float jumpTime;         // 跳跃个体攻击冷却
    private float attackTime;       // 定身攻击冷却 只有在这定身状态下切换进出shell状态
    private float shellTime;        // 攻击防御状态切换控制
    /// <summary>
    /// These are the obstacle distances passed to DetectionRoadBlock: 1.2 while the main collider
    /// is on, and 1.7 while it is off.
    /// </summary>
    private float unShellDistance = 1.2f;  //站立距离
    private float shellDistance = 1.7f;    //站立防卫高度
    private float distance;           //玩家距离
    /// <summary>
    /// Facing direction, refreshed every tick; Spine fires along it.
    /// </summary>
    Vector3 direction;
    public Transform[] muzzle;
    /// <summary>
    /// Index into muzzle for the next shot.
    /// </summary>
    int fireCount;                  //作为计数器

    private RaycastHit2D hitInfo;

    private void OnEnable()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        isJumping = false;
        isFindingPath = false;
        isAtk = false;
        isFollow = false;
        HaveShellIdle = true;
        target = Vector3.forward;
    }
    void Start()
    {
        findWay = GetComponent<FindWay>();
        capsuleCollider = GetComponent<CapsuleCollider2D>();
        leftPoint = capsuleCollider.offset.x + capsuleCollider.size.x / 2;
        rightPoint = capsuleCollider.offset.x - capsuleCollider.size.x / 2;
        midPoint = (leftPoint + rightPoint) / 2;
        Transform childBox = transform.Find("Shell");
        // Requires a child named "Shell" carrying a CapsuleCollider2D.
        childCapsuleCollider = childBox.GetComponent<CapsuleCollider2D>();
        animator = GetComponent<Animator>();
    }

    void FixedUpdate()
    {
        if (HP == 0)//死亡
        {
            rb.constraints = RigidbodyConstraints2D.None;
            Death();
            // On death the body is also squashed to 0.8 of its height on every tick.
            transform.localScale = new Vector3(1, 0.8f, 1);
            return;
        }

        IsGround();// 如果落在地板上则不受到跳跃方位移动影响

        // This runs before isAtk is reset below, so it sees the previous tick's attack flag.
        AnimatorHurt();//播放动画受伤

        //乌龟初始化是站立状态 但后面可以不是
        if (HaveShellIdle && capsuleCollider.enabled)
        {
            // Both retreat paths set HaveShellIdle but disable the main collider, and Attack
            // enables that collider but clears the flag. So neither of them retriggers Idle_2.
            animator.SetTrigger("Idle_2");
            HaveShellIdle = false;
        }

        distance = Vector3.Distance(transform.position, player.position);
        if (player != null && distance > unActiveRange)//脱战
        {
            UnActive();
        }
        // Only the attack branch below sets isAtk, so an attack lasts just the tick on which
        // Attack is called.
        isAtk = false;     //每帧重置判断是否可以攻击为false
        direction = new Vector3(-gameObject.transform.localScale.x, 0, 0);
        // 观察视野范围 只再一定距离内攻击射击路线有玩家才射击。
        hitInfo = Physics2D.Raycast(transform.position, direction, atkRange, 192);
        // Priority runs from the followRange leash, to attack, to chase. An attack tick clears
        // isFindingPath, so it does no pathing on that tick.
        if (Vector3.Distance(brithPoint.position, transform.position) > followRange)
        {
            isFollow = false;
            isFindingPath = false;
        }
        //当是进入站立状态则启动攻击条件
        else if (attackTime > 10f && !isJumping && !capsuleCollider.enabled
        && distance <= atkRange && hitInfo && hitInfo.collider.gameObject.tag == "Player")
        {
            // An attack needs all of the following: inside the shell (main collider off) for over
            // 10 s, grounded, the player within atkRange, and the first hit on the facing ray
            // tagged Player.
            isFindingPath = false;
            isAtk = true;
        }
        //寻路条件
        else if (distance <= searchRange)
        {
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
        }
        // 没有攻击也没有寻路则 设置初始状态：不寻路/收缩动画
        if (!isAtk && !isFindingPath)
        {
            target = Vector3.forward;
            // At rest it retracts only when the current state is Idle_2. The return skips Timer,
            // so the cooldowns pause.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle_2"))
            {
                animator.SetTrigger("SpikesIn");
                capsuleCollider.enabled = false;
                childCapsuleCollider.enabled = true;
                HaveShellIdle = true;
            }
            return;
        }
        Timer();

        if (isFindingPath)//在寻敌状态
        {
            // After 15 s outside the shell while chasing, it retracts and skips this tick's
            // movement.
            if (shellTime > 15)
            {
                animator.SetTrigger("SpikesIn");
                capsuleCollider.enabled = false;
                childCapsuleCollider.enabled = true;
                shellTime = 0;
                HaveShellIdle = true;
                return;
            }

            //在寻路时 该有的行为
            FindTarget();
            Jump();
            MoveToTarget();
        }
        if (isAtk)
        {
            Attack();
        }
    }
    /// <summary>
    ///  用于记录各种动画之间切换时的对象生存时间。用于保证在允许动画切换的时候就切换动画
    /// </summary>
    void Timer()
    {
        pathTime += 0.02f;
        jumpTime += 0.02f;
        // Only one counter can grow at a time, and the other is held at 0. Changing shell state
        // therefore restarts the other counter from zero.
        if (!capsuleCollider.enabled)//如果在壳内
        {
            attackTime += 0.02f;
            shellTime = 0;
        }
        else //如果不在壳内
        {
            shellTime += 0.02f;
            attackTime = 0;
        }
    }

    void IsGround()
    {
        if (jumpTime > 1)
        {
            // Three rays of length 0.9 on mask 128, cast from both edges and the middle. Any hit
            // ends the jump once the first second has passed.
            if (Physics2D.Raycast(transform.position + new Vector3(leftPoint, 0, 0), Vector3.down, 0.9f, 128)
                       || Physics2D.Raycast(transform.position + new Vector3(rightPoint, 0, 0), Vector3.down, 0.9f, 128)
                       || Physics2D.Raycast(transform.position + new Vector3(midPoint, 0, 0), Vector3.down, 0.9f, 128))
            {
                isJumping = false;
            }
        }
    }

    /// <summary>
    /// 动画状态机-角色受伤状态
    /// </summary>
    void AnimatorHurt()
    {
        if (isHurt && !isAtk)  //角色受伤标志
        {
            // 播放受伤动画
            animator.SetTrigger("IsHit");
            isHurt = false;
        }
    }

    /// <summary>
    ///目标寻找判断器。
    ///如果寻路中有障碍冲突会自动重寻~~
    ///1给出目标点（坐标格子+寻路时间）
    ///2给出没有目标点（直接追踪玩家）
    /// </summary>
    void FindTarget()
    {
        if (isFindingPath)
        {
            // 如果到达目标或者目标为forward代替没有寻路 或者寻路时间长则 重寻路
            if (ArriveTarget(target, transform.position) || target == Vector3.forward || pathTime > 1f)
            {
                // 当在地面上才寻路（通岛的路）
                if (!isJumping)
                {
                    // Re-planning happens only on the ground. In the air it keeps drawing nodes
                    // from the existing path.
                    pathTime = 0;
                    findWay.SetGroundPaths(transform.position, player.position);
                    // 发生寻路 不管下一坐标
                    if (target == Vector3.forward)
                    {
                        // With no current target, null is passed to GetNextTarget instead of the
                        // previous node.
                        nextTarget = null;
                    }
                }

                // 获取下一个坐标对象(目标是player or frontWay)
                nextTarget = findWay.GetNextTarget(nextTarget, player.position);
                //如果坐标对象= null 则 目标坐标等设置为forward
                if (nextTarget == null)
                {
                    target = Vector3.forward;
                }
                else//否则就寻路中的下一个坐标  
                {
                    // Grid coordinates with z 0 can never equal the (0,0,1) marker.
                    target = new Vector3(nextTarget.gridX, nextTarget.gridY, 0);
                }
                //在矢量空间中是否需要转向
                LookAt(target);
            }

            // 如果还是没有目标 则以玩家坐标为目标
            if (target == Vector3.forward)
            {
                // Fallback when no node is available: head straight for the player.
                target = player.transform.position;
                LookAt(target);
            }
        }
    }
    /// <summary>
    /// 攻击控制器
    /// </summary>
    void Attack()
    {
        animator.SetTrigger("IsFire");
        // With the main collider now enabled, Timer holds attackTime at 0. The next attack
        // therefore needs a retreat and another 10 s inside the shell.
        attackTime = 0;
        target = Vector3.forward;
        capsuleCollider.enabled = true; //开门关火
        childCapsuleCollider.enabled = false;
        HaveShellIdle = false;  //用于判断是否为一进关卡的
    }
    /// <summary>
    /// 跳跃控制器
    /// </summary>
    void Jump()
    {
        float jumpDistance;
        // The obstacle check reaches farther while inside the shell.
        if (capsuleCollider.enabled)
        {
            jumpDistance = unShellDistance;
        }
        else
        {
            jumpDistance = shellDistance;
        }
        if (jumpTime > 4 && !isJumping && Vector3.Distance(target, transform.position) > 1) //当已经在跳跃状态下则下一个玩家不会让他跳跃了 一个不起跳时间总间隔
        {
            // Example: a target 4 units away and 3 from the player triggers a jump even without a
            // block. An obstacle within jumpDistance triggers one regardless of those distances.
            if (DetectionRoadBlock(jumpDistance) || Vector3.Distance(target, transform.position) >= 3.5f && Vector3.Distance(target, player.position) > 2)
            {
                Vector2 jumpVelocity = new Vector2(0, jumpPower);
                rb.AddForce(jumpVelocity, ForceMode2D.Impulse);

                isJumping = true;
                jumpTime = 0;   //jump时间间隔归零
            }
        }
    }
    /// <summary>
    /// 移动控制器
    /// </summary>
    void MoveToTarget()
    {
        if (isJumping)  //跳则位移
        {
            if (jumpTime < 1)
            {
                // For the first second of a jump it moves straight at the target at 4 units per
                // second. After that it only falls until IsGround clears isJumping.
                transform.position = Vector3.MoveTowards(transform.position, target, 4 * Time.deltaTime);
            }
        }
        else
        {
            // 寻路还有范围0.4m
            if (target.y - transform.position.y < 1f || Mathf.Abs(target.x - transform.position.x) > 0.4f)
            {
                // Walks unless the target is nearly overhead, at least 1 up and within 0.4 across.
                transform.position += LevelMove(movePower);
            }
        }
    }

    void Death()
    {
        animator.SetTrigger("Death");
    }

    void Spine()
    {
        //传入无弹跳子弹
        EnemiesBulletManager.instance.ChangeBulletPrefabs(2);
        // The bullet prefab is selected before every shot. The muzzle array needs at least one
        // entry.
        EnemiesBulletManager.instance.FireMultipleBullets(muzzle[fireCount], direction, 0f, 1f, 10f, 2f); //发射子弹
        // Cycles through the muzzles: with three, shots go 0, 1, 2, 0.
        if (fireCount < muzzle.Length - 1)
        {
            fireCount++;
        }
        else
        {
            fireCount = 0;
        }
    }
}
