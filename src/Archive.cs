/*
 * Saves and restores player progress in saveGame.txt under Application.dataPath using
 * DataContractSerializer. CreateSave gathers level, position, health, money, equipped and backpack
 * gun names, treasure box states, NPC states and gun grades into a Save. SetGame writes them back,
 * sets gun grades before asking Aim to re-sync the current gun, and then restores treasure boxes
 * and NPCs. A save happens when Interaction is pressed inside a trigger tagged Chair (once per
 * visit) and on continuing from the menu; loading also runs from DieLoadGame.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Plain data record for one save; empty gun slots are stored as null so list positions line up
/// with slots on load.
/// </summary>
[System.Serializable]
public class Save
{
    public string sceneName;// 当前场景

    //角色等级
    public int grade;
    //角色坐标
    public float position_x;
    public float position_y;
    //列表集合
    public List<string> equipGunImage = new List<string>();//装备的枪名称
    public List<string> backpackerGunImage = new List<string>();//背包中的枪名称
    public List<bool> treasureBoxIsOpen = new List<bool>();// 宝箱
    public List<int> npcNumber = new List<int>();//npc状态

    //角色属性
    public float maxHp;//最大生命值
    //枪支属性
    public Dictionary<string, int> gunGrade = new Dictionary<string, int>();//使用字典来保存枪支等级
    //打怪资源
    public int money;
}


// 保存
public class Archive : MonoBehaviour
{
    private PlayerController player;//角色控制器
    public Transform GunTexture;//图片
    public EquipGun equipGun;//背包装备
    public Transform backpackerPlaids;//背包
    public TreasureBoxManage treasureBoxManage;//宝箱
    public NpcManege npcManege; // Npc
    public GameObject dialogueHint;//存档对话触发器
    public GameObject saveView;//动画面板
    public GunFactoryBase gunFactoryBase;//枪支等级
    public GameObject LoadingView;//加载界面

    /// <summary>
    /// White tint given to restored backpack slots so their textures show.
    /// </summary>
    private Color color;
    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<PlayerController>();
        color = Color.white;
        // 如果设置了继续游戏
        if (Menu.isContinue)
        {
            Menu.isContinue = false;
            // 加载游戏，把保存的文件加载出来
            LoadGame();
            // 保存游戏
            SaveGame();
        }
    }
    
    //保存
    private Save CreateSave()
    {
        //创建存档类，用于和存档文件交互
        Save save = new Save();
        //保存玩家等级和坐标
        save.grade = player.grade;
        save.position_x = transform.position.x;
        save.position_y = transform.position.y;

        save.maxHp = player.maxHp;
        save.money = player.money;

        // 保存装备的枪支图片和暂存的枪支图片
        equipGun.GetEquipGun();
        save.equipGunImage.Add(equipGun.GetNowGunName());
        save.equipGunImage.Add(equipGun.GetPrepareGunName());
        // 保存背包的枪支图片
        foreach (RawImage image in backpackerPlaids.GetComponentsInChildren<RawImage>())
        {
            if (image.texture != null)
            {
                save.backpackerGunImage.Add(image.texture.name); 
            }
            else
            {
                save.backpackerGunImage.Add(null);
            }
        }
        
        // 保存背包宝箱，防止刷新时宝箱重获
        save.treasureBoxIsOpen = treasureBoxManage.GetTreasureBox();
        save.npcNumber = npcManege.GetNpc();

        // 保存枪支的等级
        save.gunGrade = gunFactoryBase.GetGunGrade();
        return save;
    }

    // 保存到本地存档文件
    public void SaveGame()
    {
        Save save = CreateSave();

        DataContractSerializer serializer = new DataContractSerializer(typeof(Save));
        // 在数据目录下创建存档文件
        FileStream file = File.Create(Application.dataPath + "/saveGame.txt");
        // 序列化保存到存档文件中
        serializer.WriteObject(file, save);
        file.Close();
    }

    // 从本地存档文件反序列化读取
    public void LoadGame()
    {
        // Without a save file nothing is loaded and the current state stays.
        if (File.Exists(Application.dataPath + "/saveGame.txt"))
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(Save));
            // 执行反序列化命令，读取存档文件
            using FileStream file = File.Open(Application.dataPath + "/saveGame.txt", FileMode.Open);
            // 使用读取到的文件构建类
            Save save = (Save)serializer.ReadObject(file);
            file.Close();
            SetGame(save);
        }
    }
    
    //读取
    private void SetGame(Save save)
    {
        player.grade = save.grade;
        transform.position = new Vector3(save.position_x, save.position_y, 0);

        //加载角色属性
        player.maxHp = save.maxHp;
        // Health is refilled to the saved maximum rather than stored.
        player.HP = player.maxHp;
        player.money = save.money;

        //加载背包
        equipGun.GetEquipGun();
        // Saved names are looked up as children of GunTexture, so each texture name must match a
        // child object's name.
        if (save.equipGunImage[0] != null)
        {
            Texture nowTexture = GunTexture.Find(save.equipGunImage[0]).GetComponent<RawImage>().texture;//获取图片队形
            equipGun.SetNowGun(nowTexture);
        }
        if (save.equipGunImage[1] != null)
        {
            Texture prepareTexture = GunTexture.Find(save.equipGunImage[1]).GetComponent<RawImage>().texture;
            equipGun.SetPrepareGun(prepareTexture);
        }
        RawImage[] images = backpackerPlaids.GetComponentsInChildren<RawImage>();
        // The saved list must have at least as many entries as there are slots; an empty saved
        // slot leaves that slot's texture unchanged.
        for (int i = 0; i < images.Length; i++)
        {
            if (save.backpackerGunImage[i] != null)
            {
                images[i].texture = GunTexture.Find(save.backpackerGunImage[i]).GetComponent<RawImage>().texture;
                images[i].color = color;

            }
        }
        // 设置枪支等级
        gunFactoryBase.SetGunGrade(save.gunGrade);
        // 设置当前枪支
        transform.Find("Arm").GetComponent<Aim>().SetNowGun();
        //加载场景，设置宝箱状态
        treasureBoxManage.SetTreasureBox(save.treasureBoxIsOpen);
        // 加载场景，更新对话状态
        npcManege.SetNpc(save.npcNumber);
    }

    // 进入检查点动画
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Chair")
        {
            dialogueHint.SetActive(true);
            isChair = true;
        }
    }
    /// <summary>
    /// Blocks a second save until the player leaves the chair trigger.
    /// </summary>
    private bool isArchive;
    private bool isChair;// 是否在检查点范围内
    // 按键在Update中读取：物理回调并非每帧都有，刚体休眠时也不会调用
    private void Update()
    {
        if (! isArchive && isChair && Input.GetButtonDown("Interaction"))
        {
            player.RecoverHp(player.maxHp);// 获取存档后恢复状态
            dialogueHint.SetActive(false);
            saveView.SetActive(true);
            SaveGame();
            isArchive = true;// 设置一轮游戏只能存储一次
            print("SaveGame");
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Chair")
        {
            isChair = false;
            // Leaving resets isArchive, so the next visit can save again.
            isArchive = false;
            dialogueHint.SetActive(false);
        }
    }

    // 玩家死后读取档线程，在死亡画面中绑定事件
    public void DieLoadGame()
    {
        // Shows the loading view and revives the player, then reapplies the last saved state.
        LoadingView.SetActive(true);
        player.UnDie();
        LoadGame();// 读取文件写入数据
    }
}
