/*
 * Drives the player each frame while HP is nonzero: it spawns nearby enemy groups, heals over
 * time, takes contact damage, moves, jumps, climbs ladders and levels up. At zero HP it shows the
 * death view instead. Ground and ladder triggers switch the jumping and climbing state. Money and
 * experience are added from outside, and UpGrade turns experience into levels.
 */
using System.Collections;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public int grade = 1;
    public int experience;
    private int[] needExperience;
    public float maxHp = 10;
    public float HP = 10;
    public float movePower=10f;
    public  float jumpPower=20;
    public float climbPower = 5;
    public int money;
    public float enemiesSearchDis;

    private Rigidbody2D rb;
    private Animator anim;
    private Transform body;

    private GameObject arm;

    private bool isJumping;
    private bool isHurt;
    private bool isClimb;

    private RectangleAttack rectangleAttack;
    /// <summary>
    /// Seconds since the last contact damage; another contact hit is taken only after 0.4 s.
    /// </summary>
    private float collisionHurtTime;
    /// <summary>
    /// Seconds spent below max HP; past 50 the player heals 1 and the count restarts.
    /// </summary>
    private float recoverHpTime;

    public GameObject dieView;

    private void OnEnable()
    {
        isJumping = false;
        isHurt = false;
        isClimb = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        rectangleAttack = GetComponent<RectangleAttack>();

        body = transform.Find("Body");
        arm=transform.Find("Arm").gameObject;

        anim = body.GetComponent<Animator>();

        // Index equals grade, so slot 0 is unused and slots 21 to 24 stay 0; UpGrade stops at grade
        // 21, past the last filled slot.
        needExperience=new int[25];
        // Each level needs about 1.3 times the last, with the factor shrinking by 0.015 per level:
        // 30, then ceil(30 * 1.27) = 39, then ceil(39 * 1.255) = 49.
        for(int i = 1; i <= 20; i++)
        {
            if (i == 1) needExperience[i] = 30;
            else
            {
                needExperience[i] = (int)Mathf.Ceil(needExperience[i - 1] * (1.3f - i * 0.015f));
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Hurt sets HP to exactly 0, so this equality test catches death.
        if (HP != 0)
        {
            StartCoroutine(EnemiesDetection());
            Timer();
            if (recoverHpTime > 50)
            {
                RecoverHp(1);
                recoverHpTime = 0;
            }
            // Contact damage is checked when the player is not already hurt, or when 0.4 s have
            // passed since the last hit.
            if(isHurt == false || collisionHurtTime > 0.4f)
            {
                isHurt = false;
                // The count returned by the attack check becomes the damage taken.
                CollisionHurt(rectangleAttack.Attack(0));
                rectangleAttack.cleanAlreadyEnemys();
            }
            Jump();
            Run();
            if (isClimb) Climb();
            // At most one level is gained per frame, so surplus experience levels up over later
            // frames.
            UpGrade();
        }
        else
        {
            Die();
        }

    }

    private void Timer()
    {
        collisionHurtTime += Time.deltaTime;
        if(HP < maxHp)
        {
            recoverHpTime += Time.deltaTime;            
        }
        else { 
            // Reset at full HP, so healing starts only 50 s after the next drop below max.
            recoverHpTime = 0; 
        }
    }

    private void UpGrade()
    {
        // Grade 21 is the cap. Example: at grade 1 with 35 experience, 30 is spent, leaving 5
        // experience at grade 2 with 2 more max HP; current HP is not raised.
        if(grade <= 20 && experience >= needExperience[grade])
        {
            maxHp += 2;
            experience -= needExperience[grade];
            grade++;
        }
    }

    public void RecoverHp(float recoverHp)
    {
        // Healing never goes past maxHp.
        if (HP + recoverHp > maxHp) HP = maxHp;
        else HP += recoverHp;
    }

    private void Run()
    {
        Vector3 moveVelocity=Vector3.zero;
        // Cleared each frame and set again only while a direction is held and the player is not
        // mid-jump.
        anim.SetBool("isRun", false);
        if (Input.GetAxisRaw("Horizontal") < 0)
        {
            moveVelocity = Vector3.left;
            if(!anim.GetBool("isJump"))
            anim.SetBool("isRun",true);
        }
        if (Input.GetAxisRaw("Horizontal") > 0)
        {
            moveVelocity = Vector3.right;
            if (!anim.GetBool("isJump"))
                anim.SetBool("isRun", true);
        }

        // Moves the transform directly, at movePower units per second.
        transform.position += moveVelocity * movePower * Time.deltaTime;
    }

    private void Jump()
    {
        // isJumping blocks jumping while on a ladder; the animator's isJump flag blocks a second
        // jump until a Ground or Ladder trigger clears it.
        if (Input.GetButtonDown("Jump") && isJumping == false&&!anim.GetBool("isJump"))
        {
            isJumping = true;
            anim.SetBool("isJump", true);
            // Velocity is zeroed so the impulse gives the same jump whatever the player's current
            // fall speed.
            rb.velocity = Vector2.zero;
            Vector2 jumpVelocity = new Vector2(0, jumpPower);
            rb.AddForce(jumpVelocity, ForceMode2D.Impulse);
            isJumping = false;
        }

    }

    private void Climb()
    {
        if (Input.GetAxis("Vertical") != 0)
        {
            // Only the sign of the smoothed axis matters; the speed is always climbPower.
            Vector3 moveVelocity = Input.GetAxis("Vertical") > 0 ? Vector3.up : Vector3.down;
            transform.position += moveVelocity * climbPower * Time.deltaTime;
            anim.SetBool("isRun", true);
        }
    }

    public void CollisionHurt(int count)
    {
        // Zero contacts do nothing, so the 0.4 s timer is not restarted.
        if (count == 0) return;
        Hurt(count);
        isHurt = true;
        collisionHurtTime = 0;
    }

    public void Hurt(float damage)
    {
        // A hit equal to or above HP sets HP to 0 without playing the hurt animation.
        if (HP > damage)
        {
            HP -= damage;
            anim.SetTrigger("hurt");
        }
        else
        {
            HP = 0;
        }
        isHurt = true;
        // Knockback goes against the body's facing: a positive x scale pushes the player left.
        Vector3 forceSource = body.transform.localScale.x > 0 ? Vector3.left : Vector3.right;
        rb.AddForce(forceSource * 2, ForceMode2D.Impulse);
    }

    private void Die()
    {
        // Runs every frame while HP is 0.
        PausedPlayer.intance.PausedPlayerContoller();
        anim.SetBool("die", true);
        arm.SetActive(false);
        dieView.SetActive(true);
    }

    public void UnDie()
    {
        arm.SetActive(true);
        anim.SetBool("die", false);
        dieView.SetActive(false);
    }

    IEnumerator EnemiesDetection()
    {
        // Every collider on physics layer 11 within enemiesSearchDis of the player is treated as
        // an enemy spawner.
        Collider2D[] collisions=Physics2D.OverlapCircleAll(transform.position, enemiesSearchDis, 1 << 11);
        foreach (Collider2D collision in collisions)
        {
            EnemiesBirth enemiesBirth = collision.GetComponent<EnemiesBirth>();
            EnemiesPool.instance.SetNowEnemie(enemiesBirth.enemieNumber);
            // Each spawner's group is created through the enemy pool, and the spawner is then
            // marked with SetUse.
            StartCoroutine(EnemiesPool.instance.CreateEnemies(collision.transform, enemiesBirth.amount,enemiesBirth));
            enemiesBirth.SetUse(); 
        }
        // All the work happens before this wait, so each call started from Update does its work in
        // that same frame.
        yield return new WaitForSeconds(2);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Ground")
        {
            anim.SetBool("isJump", false);
            isJumping = false;
        }
        if(collision.tag == "Ladder")
        {
            anim.SetBool("isJump", false);
            isClimb = true;
            isJumping = true;
            rb.velocity = Vector2.zero;
            // With gravity off and velocity zeroed, the player hangs on the ladder and moves only
            // through Climb.
            rb.gravityScale = 0f;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Ladder")
        {
            isClimb = false;
            isJumping = false;
            // Leaving a ladder always sets gravity to a fixed 5.
            rb.gravityScale = 5;
        }
    }
}
