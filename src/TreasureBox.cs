using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// isOpen true means the chest is still unopened and can be looted; false means already looted.
/// </summary>
public class TreasureBox : MonoBehaviour
{
    private bool isOpen=true;//是否打开
    private Color color=Color.white;//颜色
    public RawImage[] treasures;//奖励
    public GameObject dialogueHint;//提示物
    public GameObject gather;//收集  
    private Text gatherMoney;//收集金钱 
    private RawImage gatherRaw;//收集物品
    public Transform backpackerPlaids;//物品框
    private Animator animator;//动画组件
    private BoxCollider2D boxCollider;//触发器
    public int money;//金钱
    private Collider2D player;//范围内的玩家

    // Start is called before the first frame update
    void Awake()
    {
        animator=GetComponent<Animator>();
        boxCollider=GetComponent<BoxCollider2D>();
        gatherMoney=gather.transform.Find("Money").Find("Number").GetComponent<Text>();
        gatherRaw=gather.transform.Find("Gun").GetComponent<RawImage>();
        // SetOpen may run before Awake, so a chest restored as looted gets its idle animation and
        // disabled trigger here.
        if(!isOpen)
        {
            animator.SetTrigger("IsOpenIdle");//设置动画
            boxCollider.enabled=false;//关闭触发器
        }
    }

    public void SetOpen(bool flag)
    {
        isOpen=flag;
        // Inactive objects cannot drive the animator now; Awake applies the looted state once the
        // chest becomes active.
        if(gameObject.activeInHierarchy&&!isOpen)
        {
            animator.SetTrigger("IsOpenIdle");
            boxCollider.enabled=false;
        }
    }

    public bool GetOpen()
    {
        return isOpen;
    }
    private void OnTriggerEnter2D(Collider2D collision) 
    {
        if(isOpen)
        {//宝箱打开时
            if(collision.tag=="Player")
            {
                dialogueHint.SetActive(true);
                player=collision;
            }
        }
    }   
    
    // 按键在Update中读取：物理回调并非每帧都有，刚体休眠时也不会调用
    private void Update()
    {
        if(isOpen)
        {//宝箱打开时
            // GetButtonDown is true for one frame only, so the check runs every frame while the
            // player is inside the trigger.
            if(player!=null&&Input.GetButtonDown("Interaction"))
            {//获取奖励
                // Cleared first so later frames in the same overlap cannot grant the reward
                // twice.
                isOpen=false;//状态改变
                dialogueHint.SetActive(false);
                animator.SetTrigger("IsOpen");//设置动画

                //获取玩家
                PlayerController playerController=player.GetComponent<PlayerController>();
                playerController.money+=money;//金钱增加
                // Experience gained equals the money amount.
                playerController.experience+=money;//经验增加

                //加载奖励        
                if(treasures.Length!=0)
                {
                    //获取图片列表
                    RawImage[] RawImages=backpackerPlaids.GetComponentsInChildren<RawImage>();
                    int num=0;
                    foreach(RawImage now in treasures)
                    {
                        // Search resumes at the last filled slot; it is filled now, so it is
                        // skipped by the texture check.
                        for(int i=num;i<RawImages.Length;i++)
                        {
                            // A slot is empty when its texture is null; rewards beyond the free
                            // slots are dropped silently.
                            if(RawImages[i].texture==null)
                            {
                                //设置物品框
                                RawImages[i].texture=now.texture;
                                RawImages[i].color=color;
                                num=i;
                                break;
                            }
                        }
                    }
                }

                //Open界面
                boxCollider.enabled=false;//关闭触发器                             
                gatherMoney.text=money.ToString();//设置金钱
                if(treasures.Length!=0)
                {
                    // The panel shows only the first reward item.
                    gatherRaw.texture=treasures[0].texture;//设置图片
                    gatherRaw.color=Color.white;
                }
                else
                {//不显示物品
                    Color now=Color.white;                
                    // Alpha 0 hides the item image when the chest has no reward items.
                    now.a=0;
                    gatherRaw.color=now;                    
                }
                gather.SetActive(true);//设置显示界面
            }
        }  
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {//当玩家离开
            player=null;
            dialogueHint.SetActive(false);//隐藏提示物
        }
    }
}
