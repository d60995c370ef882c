/*
 * Drives a boss enemy on every physics tick. FixedUpdate stops when it is inactive or dead,
 * records HP loss into injuredHp, and then calls AnimatorHurt, Timer, AnimationController and
 * ActionHurt in order. AnimationController turns distance, a forward ray and cooldowns into
 * Animator parameters for running, idling, launching rocks and jumping. ActionHurt acts on the
 * current Animator state on layer 0: chasing, contact damage, jump and landing hits, and air
 * steering toward nextTarget. endHurt switches to IsSplit, and Split and LaunchRock spawn enemies
 * through EnemiesPool; none of these is called on the per-tick path.
 */
using UnityEngine;

public class RockBoss : Enemie
{
    private Vector3 nextTarget;
    private Vector3 target;
    private bool isJumping;        // 跳跃中

    private Rigidbody2D rb;
    private BoxCollider2D boxCollider;
    private Animator animator;
    private RectangleAttack rectangleAttack;

    private float leftPoint;       // 左检测点
    private float rightPoint;      // 右检测点
    private float jumpTime;        // 跳跃个体攻击冷却
    private float launchRockTime;  // 攻击冷却
    private float collisionHurtTime;//伤害间隔时间
    private float hurtTime;        // 伤害间隔记录时间
    private float idleTime;        // 休眠时间

    /// <summary>
    /// Child transform named "muzzle", found in Start; LaunchRock spawns its projectiles there.
    /// </summary>
    private Transform muzzle;      //枪口
    private float distance;        //玩家距离
    /// <summary>
    /// Used only as the length of the forward detection ray.
    /// </summary>
    private float sprintDis = 20f;  //冲锋距离
    private float jumpDis = 15f;    //跳跃距离
    /// <summary>
    /// Compared with 80 in IsMixHurt; endHurt and Split reset it.
    /// </summary>
    private float injuredHp;       // 掉血
    private float nowHp;           // 当前hp

    private RaycastHit2D hitInfo;

    new void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        boxCollider = GetComponent<BoxCollider2D>();
        leftPoint = boxCollider.offset.x + boxCollider.size.x / 2;
        rightPoint = boxCollider.offset.x - boxCollider.size.x / 2;
        rectangleAttack = GetComponent<RectangleAttack>();
        animator = GetComponent<Animator>();
        muzzle = transform.Find("muzzle");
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

        // With HP at 0, Death is triggered again on each tick and nothing else runs.
        if (HP == 0)//死亡
        {
            rb.constraints = RigidbodyConstraints2D.None;
            Death();
            return;
        }

        if (HP != nowHp)
        {
            // Adds the HP drop since the last tick to injuredHp and stores the new HP.
            LossHP();
        }

        // Runs first so that this tick's animation logic sees an up-to-date isJumping.
        IsGroud();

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
        // Each counter gains 0.02 per tick; launchRockTime passes 10 after about 500 ticks.
        launchRockTime += 0.02f;
        collisionHurtTime += 0.02f;
        hurtTime += 0.02f;
        idleTime += 0.02f;
    }

    void IsGroud()
    {
        // Ignores the ground for a second after Jump zeroes jumpTime, so takeoff does not count as
        // landing.
        if (jumpTime > 1)
        {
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
                // Hit reactions are limited to one per 0.5 s. There is no timed recovery here:
                // IsHit is cleared by IsMixHurt or endHurt.
                animator.SetBool("IsHit", true);
                hurtTime = 0;
            }
            isHurt = false;
        }
    }
    /// <summary>
    /// 动画控制器
    /// </summary>
    void AnimationController()
    {

        // Beyond unActiveRange the boss is disengaged through UnActive.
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
                // During the Jump state nothing else is decided.
                return;
            }
        }

        //2、其他动画状态判断
        Vector3 direction = new Vector3(-gameObject.transform.localScale.x, 0, 0);
        // Facing is -localScale.x. The ray reaches 20 units using mask 192, and only a first hit
        // tagged Player counts.
        hitInfo = Physics2D.Raycast(transform.position, direction, sprintDis, 192);
        // 当非跳跃 且不是初始状态 进入运行状态的动画判断
        if (!isJumping && animator.GetBool("IsRun"))
        {
            // Fights add 0.1 per attack tick to idleTime, bringing this 40 s timeout closer.
            if (idleTime > 40)
            {
                animator.SetBool("IsIdle", true);
                animator.SetBool("IsRun", false);
                idleTime = 0;
            }
            else if (hitInfo && hitInfo.collider.gameObject.tag == "Player")
            {
                // A launch needs the player on the ray, within atkRange, and more than 10 s since
                // the last launch. A player seen on the ray never leads to a jump on that tick,
                // because the jump branch is the else of the ray check.
                if (launchRockTime > 10f && distance <= atkRange)
                {
                    //清空等待伤害对象
                    rectangleAttack.cleanAlreadyEnemys();
                    //播放动画
                    animator.SetTrigger("IsLaunchRock");
                    //关闭Run动画 如果刚好重叠消除
                    animator.SetBool("IsRun", false);
                    //攻击冷却
                    launchRockTime = 0;
                }
            }

            else if (jumpTime > 5f && distance <= jumpDis)
            {
                // 远处则播放跳跃
                animator.SetTrigger("IsPrepareJump");
                //关闭Run动画 如果刚好重叠消除
                animator.SetBool("IsRun", false);
                // A jump is considered only for a player off the ray within 15 units, at most once
                // per 5 s.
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
                // Starting Run also clears IsIdle.
                animator.SetBool("IsIdle", false);
            }
            //玩家若没靠近 关掉Run动画
            else if (!isJumping)
            {
                animator.SetBool("IsRun", false);
                animator.SetBool("IsIdle", true);
                // The chase target is dropped when the player leaves searchRange.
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
        // 当在站立待机时 照常碰撞伤
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            // This only clears IsIdle. IsRun is set on a later tick by AnimationController's else
            // branch, once the player is within searchRange.
            if (idleTime > 4f)
            {
                //则播放走动动画
                animator.SetBool("IsIdle", false);
            }

            if (collisionHurtTime > 0.5)
            {
                // Contact damage of 1 every 0.5 s, then the hit list is cleared so the same
                // targets can be hit again.
                rectangleAttack.Attack(1);
                rectangleAttack.cleanAlreadyEnemys();
                collisionHurtTime = 0;
            }
        }

        // 当走动时 寻找玩家
        else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
        {
            // Chases the player's live position.
            target = player.position;
            LookAt(target);
            MoveToTarget();

            // 碰撞伤害间隔
            if (collisionHurtTime > 0.5)
            {
                rectangleAttack.Attack(1);
                rectangleAttack.cleanAlreadyEnemys();
                collisionHurtTime = 0;
            }

        }

        // 当非2者 则为在攻击 每当一帧结束进检测碰撞伤害
        else if (collisionHurtTime > 0.02f)
        {
            // After a reset this test first passes two ticks later, so attack-state hits come
            // every second tick. States other than Jump and Land deal no hit here, but they still
            // reset the counter and add 0.1 to idleTime.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Jump"))
            {
                rectangleAttack.Attack(3);
            }

            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Land"))
            {
                //落地 着陆时施加向下的力
                Vector2 removeForce = new Vector2(0, -jumpPower / 2);
                // Each firing tick in Land adds a downward impulse of half jumpPower.
                rb.AddForce(removeForce, ForceMode2D.Impulse);
                rectangleAttack.Attack(4);
            }

            collisionHurtTime = 0;
            idleTime += 0.1f;
        }

        // 当处于跳跃状态时 进行空中转向运动
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Jump"))
        {
            // Pushes toward nextTarget.x at 4·movePower while that point is still on the facing
            // side, and zeroes horizontal speed once the body is level with it or past it.
            if ((nextTarget.x - transform.position.x) * transform.localScale.x < 0)
            {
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
        if (injuredHp < 80)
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
        //伤害动画之后 出本体
        animator.SetBool("IsHit", false);
        // The hit reaction ends in the split state rather than a stun.
        animator.SetBool("IsSplit", true);
        injuredHp = 0;
    }

    void Jump()
    {
        //跳跃力度
        Vector2 jumpVelocity = new Vector2(0, jumpPower);
        rb.AddForce(jumpVelocity, ForceMode2D.Impulse);
        // Records the player's position for air steering and zeroes jumpTime, so IsGroud waits a
        // second before checking for landing.
        nextTarget = player.position;
        //进入跳跃状态 开始跳跃移动
        isJumping = true;
        jumpTime = 0;
    }

    void MoveToTarget()
    {
        // Walks unless the target is at least 1 unit above and within 0.4 across.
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

    void Split()
    {
        //动画事件
        injuredHp = 0;
        // Clears the damage total, selects pool entry 6, and starts CreateEnemies for two at this
        // transform.
        EnemiesPool.instance.SetNowEnemie(6);
        StartCoroutine(EnemiesPool.instance.CreateEnemies(transform, 2)); //创建2个新的rockboss
    }

    /// <summary>
    /// 火符
    /// </summary>
    void LaunchRock()
    {
        // 50%几率发射2个小石头 否则发射1个大石头

        if (Random.Range(6, 8) == 7)
        {
            // Integer Random.Range(6, 8) returns 6 or 7 with equal chance. On 7 it spawns two of
            // entry 7 at the muzzle; otherwise it spawns one of entry 6.
            EnemiesPool.instance.SetNowEnemie(7);
            StartCoroutine(EnemiesPool.instance.CreateEnemies(muzzle, 2));
        }
        else
        {
            EnemiesPool.instance.SetNowEnemie(6);
            StartCoroutine(EnemiesPool.instance.CreateEnemies(muzzle, 1));
        }
    }
}
