/*
 * Drives a melee enemy through its Animator on every physics tick. FixedUpdate stops when the
 * enemy is inactive or dead, folds HP loss into injuredHp, and then calls AnimatorHurt, Timer,
 * AnimationController and ActionHurt in that order. AnimationController turns the player's
 * distance, a forward ray and the cooldown counters into Animator parameters and triggers.
 * ActionHurt reads the current state on layer 0 to move, steer in the air and deal RectangleAttack
 * damage. IsMixHurt, endHurt and Jump are not called on this per-tick path; they change the same
 * flags (IsHit, IsDown, isJumping) that the per-tick methods react to.
 */
using UnityEngine;

/// <summary>
/// 犀牛
/// </summary>
public class Rino : Enemie
{
    /// <summary>
    /// Player position captured by Jump; ActionHurt steers toward its x while the Jump state plays.
    /// </summary>
    private Vector3 nextTarget;
    /// <summary>
    /// Vector3.forward serves as the "no target" marker.
    /// </summary>
    private Vector3 target;        // 寻找的目标
    private bool isJumping;        // 跳跃中

    private Rigidbody2D rb;
    private BoxCollider2D boxCollider;
    private Animator animator;
    private RectangleAttack rectangleAttack;

    /// <summary>
    /// Horizontal offsets of the two box edges from the transform, computed once in Start; IsGround
    /// casts its downward rays from them.
    /// </summary>
    private float leftPoint;       // 左检测点
    private float rightPoint;      // 右检测点
    private float jumpTime;        // 跳跃个体攻击冷却
    private float strikeTime;      // 攻击冷却
    private float sprintTime;      // 冲锋攻击冷却
    private float collisionHurtTime;//伤害间隔时间
    private float downTime;        // 眩晕时间
    private float hurtTime;        // 伤害记录时间
    private float idleTime;        // 休眠时间

    /// <summary>
    /// Damage summed by LossHP; IsMixHurt compares it with 100, and endHurt and the stun recovery
    /// set it back to 0.
    /// </summary>
    private float injuredHp;       // 掉血
    /// <summary>
    /// HP seen on the previous tick, so any difference from HP is damage taken since then.
    /// </summary>
    private float nowHp;           // 当前hp
    private float distance;        // 玩家距离
    /// <summary>
    /// Also the length of the forward detection ray, so the sprint branch can only fire for a
    /// player within 20 units.
    /// </summary>
    private float sprintDis = 20f;  //冲锋距离
    private float jumpDis = 15f;    //跳跃距离

    private RaycastHit2D hitInfo;

    new void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // Stops physics from rotating the body; FixedUpdate lifts this only on death.
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        boxCollider = GetComponent<BoxCollider2D>();
        leftPoint = boxCollider.offset.x + boxCollider.size.x / 2;
        rightPoint = boxCollider.offset.x - boxCollider.size.x / 2;
        rectangleAttack = GetComponent<RectangleAttack>();
        animator = GetComponent<Animator>();
        target = Vector3.forward;
        nowHp = HP;
        animator.SetBool("IsIdle", true);
    }

    private void FixedUpdate()
    {
        if (!GetNowActive())
        {
            return;
        }

        // While HP stays 0 this branch runs on every tick, setting the Death trigger again and
        // skipping all other logic.
        if (HP == 0)//死亡
        {
            rb.constraints = RigidbodyConstraints2D.None;
            Death();
            return;
        }

        // Example: nowHp 100 and HP 70, so LossHP adds 30 to injuredHp and stores 70, and the same
        // loss is not counted twice.
        if (HP != nowHp)
        {
            LossHP();
        }

        // Runs before the animation logic so that isJumping already reflects this tick's landing
        // check.
        IsGround();

        AnimatorHurt();//播放动画受伤
        Timer();        //计时器
        AnimationController();//动画过渡控制
        ActionHurt();   //动作伤害
    }

    /// <summary>
    ///  一般计时器
    /// </summary>
    void Timer()
    {
        //完备的计时器
        jumpTime += 0.02f;
        // Each call adds 0.02, Unity's default fixed timestep, so at that setting the counters
        // read roughly in seconds; strikeTime passes 4 after about 200 ticks.
        strikeTime += 0.02f;
        sprintTime += 0.02f;
        collisionHurtTime += 0.02f;
        hurtTime += 0.02f;
        idleTime += 0.02f;
        // downTime only advances while IsDown is set, so the 5-second recovery counts stunned time
        // only.
        if (animator.GetBool("IsDown"))
        {
            downTime += 0.02f;
        }
    }

    void IsGround()
    {
        // Skipped for the first second after Jump zeroes jumpTime; otherwise the rays would still
        // reach the ground at takeoff and clear isJumping on the same tick.
        if (jumpTime > 1)
        {
            // Two downward rays of length 2.2 are cast from the box edges, using layer mask 128. A
            // hit on either ray counts as landed.
            if (Physics2D.Raycast(transform.position + new Vector3(leftPoint, 0, 0), Vector3.down, 2.2f, 128)
            || Physics2D.Raycast(transform.position + new Vector3(rightPoint, 0, 0), Vector3.down, 2.2f, 128))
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
        if (isHurt)  //角色受伤标志
        {
            // 受伤控制
            if (hurtTime > 0.5f)
            {
                // Limits the hit reaction to one every 0.5 s. isHurt is cleared either way, so
                // hits inside that window are dropped.
                animator.SetBool("IsHit", true);
                hurtTime = 0;
            }
            isHurt = false;
        }
        // Ends the stun after 5 s of IsDown (about 250 ticks). It clears both stun flags and the
        // damage total.
        if (downTime > 5f)
        {
            animator.SetBool("IsHitWall", false);
            animator.SetBool("IsDown", false);
            injuredHp = 0;
            downTime = 0;
        }
    }
    /// <summary>
    /// 动画控制器
    /// </summary>
    void AnimationController()
    {
        distance = Vector3.Distance(transform.position, player.position);
        if (player != null && distance > unActiveRange)//脱战
        {
            UnActive();
        }

        //1、跳跃动画。当着陆时切换rock站立动画
        if (isJumping)
        {
            // 当处于跳跃状态
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Jump"))
            {
                // 当Y轴速度小于0 即处于下落状态下 切换着陆动画
                if (rb.velocity.y < 0) animator.SetTrigger("IsLand");
                animator.SetBool("IsRun", false);
                // While the Jump state plays, the rest of the controller is skipped so that no run
                // or attack decision interrupts it.
                return;
            }
        }


        // The body faces -localScale.x, so a positive x scale means facing left.
        Vector3 direction;
        //2、冲锋动画切换
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Sprint"))
        {
            //用于2B检测
            direction = new Vector3(-gameObject.transform.localScale.x, 0, 0);
            // In Sprint, a 3-unit ray from one unit below the centre looks for a wall on mask 128.
            // A hit sets IsHitWall and IsDown, which makes ActionHurt return until AnimatorHurt
            // clears them.
            if (Physics2D.Raycast(transform.position - Vector3.up, direction, 3f, 128))
            {
                //动画必须关闭 下次动画才是从站立开始
                animator.SetBool("IsHitWall", true);
                animator.SetBool("IsDown", true);
            }
            return;
        }

        //3、其他动画状态判断
        direction = new Vector3(-gameObject.transform.localScale.x, 0, 0);
        // Forward ray up to sprintDis using mask 192. Only a first hit tagged Player opens the
        // strike and sprint branches.
        hitInfo = Physics2D.Raycast(transform.position, direction, sprintDis, 192);
        // 当非跳跃 且不是初始状态 进入运行状态的动画判断
        if (!isJumping && animator.GetBool("IsRun"))
        {
            // The checks run in priority order: the idle timeout, then strike or sprint if the ray
            // sees the player, otherwise a jump. A player on the ray beyond atkRange but within 20
            // units gets a sprint once sprintTime passes 15. A player off the ray, such as on a
            // ledge above, within 15 units gets the jump instead.
            if (idleTime > 40)
            {
                animator.SetBool("IsIdle", true);
                animator.SetBool("IsRun", false);
                // ActionHurt also adds 0.1 to idleTime per attack tick, so fighting reaches this
                // 40 s timeout sooner.
                idleTime = 0;
            }
            else if (hitInfo && hitInfo.collider.gameObject.tag == "Player")
            {
                // 当玩家靠近判断 播放攻击
                if (strikeTime > 4f && distance <= atkRange)
                {
                    //清空等待伤害对象
                    rectangleAttack.cleanAlreadyEnemys();
                    //播放动画
                    animator.SetTrigger("IsStrike");
                    //关闭Run动画 如果刚好重叠消除
                    animator.SetBool("IsRun", false);
                    //攻击冷却
                    strikeTime = 0;
                }
                // 当玩家靠近判断 播放攻击
                else if (sprintTime > 15f && distance > atkRange && distance <= sprintDis)
                {
                    //清空等待伤害对象
                    rectangleAttack.cleanAlreadyEnemys();
                    //播放动画
                    animator.SetTrigger("IsSprint");
                    //关闭Run动画 如果刚好重叠消除
                    animator.SetBool("IsRun", false);
                    //攻击冷却
                    sprintTime = 0;
                }
            }

            else if (jumpTime > 10f && distance <= jumpDis)
            {
                // 远处则播放跳跃
                animator.SetTrigger("IsPrepareJump");
                //关闭Run动画 如果刚好重叠消除
                animator.SetBool("IsRun", false);
                // IsPrepareJump comes before the jump itself; Jump zeroes jumpTime again when it
                // runs.
                jumpTime = 0;
            }
        }
        else
        {
            // 当非跳跃 且处于初始状态时 进行运动动画切换
            //玩家靠近 说明也正在跟随 就继续走Run
            if (!isJumping && distance <= searchRange)
            {
                // 则播放走动动画
                animator.SetBool("IsRun", true);
                // This branch is reached when the enemy is not running, or while isJumping is set
                // outside the Jump state. In the latter case neither inner branch applies and the
                // parameters stay as they are.
                animator.SetBool("IsIdle", false);
            }
            //玩家若没靠近 关掉Run动画
            else if (!isJumping)
            {
                animator.SetBool("IsRun", false);
                animator.SetBool("IsIdle", true);
                // Losing the player also drops the chase target.
                target = Vector3.forward;
            }
        }

    }

    /// <summary>
    /// 动作伤害控制器
    /// 与移动分开 走起路来头不转
    /// </summary>
    void ActionHurt()
    {
        // While stunned there is no movement, contact damage or air steering.
        if (animator.GetBool("IsDown"))
        {
            return;
        }


        // 当在站立待机时 照常碰撞伤
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            // idleTime keeps counting through Idle. After the 40 s timeout resets it, the enemy
            // rests about 4 s before running again.
            if (idleTime > 4f)
            {
                //则播放走动动画
                animator.SetBool("IsIdle", false);
                animator.SetBool("IsRun", true);
            }

            if (collisionHurtTime > 0.5)
            {
                // Contact damage every 0.5 s. Clearing right after the Attack lets the same
                // targets be hit again at the next interval.
                rectangleAttack.Attack(2);
                rectangleAttack.cleanAlreadyEnemys();
                collisionHurtTime = 0;
            }
        }

        // 当走动时 寻找玩家
        else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
        {
            // Chases the player's live position on every Run tick.
            target = player.position;
            LookAt(target);
            MoveToTarget();

            // 碰撞伤害间隔
            if (collisionHurtTime > 0.5)
            {
                rectangleAttack.Attack(2);
                rectangleAttack.cleanAlreadyEnemys();
                collisionHurtTime = 0;
            }
        }

        // 当非2者 则为在攻击 每当一帧结束进检测碰撞伤害
        else if (collisionHurtTime > 0.02f)
        {
            // Timer adds 0.02 and this test is strict, so one tick after a reset the counter
            // equals 0.02 and fails. These hits therefore run every second tick. The hit list is
            // cleared only when AnimationController starts an attack, not between these ticks.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Strike"))
            {
                rectangleAttack.Attack(3);
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Sprint"))
            {
                rectangleAttack.Attack(5);
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Jump"))
            {
                rectangleAttack.Attack(3);
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Land"))
            {
                //落地控制器 着陆时施加向下的力
                Vector2 removeForce = new Vector2(0, -jumpPower / 2);
                // Each firing tick in Land adds a downward impulse of half jumpPower.
                rb.AddForce(removeForce, ForceMode2D.Impulse);
                rectangleAttack.Attack(4);
            }

            collisionHurtTime = 0;
            // Attack ticks count extra toward the 40 s idle timeout.
            idleTime += 0.1f;
        }

        // 当处于跳跃状态时 进行空中转向运动
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Jump"))
        {
            // 方向不一致时 切换方向
            if ((nextTarget.x - transform.position.x) * transform.localScale.x < 0)
            {
                // Example: with scale.x 1 (facing -x), x at 0 and nextTarget.x at -5, the product
                // is -5, so horizontal speed becomes -4·movePower. Once x passes -5 the product
                // turns positive and horizontal speed is zeroed.
                int direction = transform.localScale.x > 0 ? -1 : 1;
                rb.velocity = new Vector2(movePower * 4 * direction, rb.velocity.y);
            }
            else
            {
                rb.velocity = new Vector2(0, rb.velocity.y);
            }
        }
    }

    /// <summary>
    /// 在收到伤害时判断是否 达到输出东西的hp
    /// </summary>
    void IsMixHurt()
    {
        //判断是否为混合伤害
        if (injuredHp < 100)
        {
            //非混合 关掉混合伤害控制器
            animator.SetBool("IsHit", false);
        }
    }

    /// <summary>
    /// 伤害动画事件。
    /// 伤害结束自动回复到站立状态 自动播放站立动画
    /// </summary>
    void endHurt()
    {
        //进入眩晕状态 并关闭伤害控制
        animator.SetBool("IsHit", false);
        // The stun follows the hit reaction; Timer then counts downTime until AnimatorHurt lifts
        // the stun.
        animator.SetBool("IsDown", true);
        injuredHp = 0;
    }

    /// <summary>
    /// Applies an upward impulse of jumpPower and records the player's position for steering. It
    /// zeroes jumpTime, so IsGround ignores the ground for the next second.
    /// </summary>
    void Jump()
    {
        //跳跃力度
        Vector2 jumpVelocity = new Vector2(0, jumpPower);
        rb.AddForce(jumpVelocity, ForceMode2D.Impulse);
        nextTarget = player.position;
        //进入跳跃状态 开始跳跃移动
        isJumping = true;
        jumpTime = 0;
    }

    void MoveToTarget()
    {
        // Moves unless the target is at least 1 unit above and within 0.4 horizontally, that is,
        // nearly overhead. A target 3 up and 0.2 across stops it; one 3 up and 1 across keeps it
        // walking.
        if (target.y - transform.position.y < 1f || Mathf.Abs(target.x - transform.position.x) > 0.4f)
        {
            //方向移动
            transform.position += LevelMove(movePower);
        }
    }

    void Death()
    {
        animator.SetTrigger("Death");
    }

    void LossHP()
    {
        injuredHp += nowHp - HP;
        nowHp = HP;
    }
}
