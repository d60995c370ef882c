    /*
     * Drives a 2D character's gun arm each frame: it points the gun and two arm bones at the
     * mouse, flips the body and gun and swaps arm sorting orders by forearm angle, and runs
     * reload, firing and weapon-swap timing. Awake picks the tagged gun and builds its Gun stats
     * through GunFactoryBase, and Start caches the bones and arm sprites that Update relies on.
     * Firing and swapping run as coroutines, each guarded by its own flag (firing, isCutGun) so
     * only one of each runs at a time. Archive calls SetNowGun after loading a save to re-sync the
     * active gun with EquipGun.
     */
    using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Aim : MonoBehaviour
{
    public Transform body;//控制角色翻转
    public GameObject arm;//角色左/右胳膊，用来调用身体和左臂子物体
    private Transform shou;//左臂末端
    private Transform jian_1;//左臂骨骼1/大臂
    private Transform jian_2;//左臂骨骼2/小臂
    private Transform jian_3;//左臂骨骼3/大臂根
    
    private SpriteRenderer armBackUp;//角色左手
    private SpriteRenderer armBackDown;
    private SpriteRenderer armFrontUp;
    private SpriteRenderer armFrontDown;
    private Transform muzzle;//枪口

    /// <summary>
    /// Angle between bone_7 and bone_8, captured once in Start; Towards adds it when facing right
    /// and subtracts it when facing left to set bone_7's rotation.
    /// </summary>
    private float rota;//计算小臂转动时角色手臂变换的距离
    /// <summary>
    /// Horizontal offset of bone_5 from bone_7, captured in Start; Towards keeps bone_5 at this
    /// offset, with 0.4 more when facing left.
    /// </summary>
    private float armdis;//计算角色手臂变换的距离
    /// <summary>
    /// Rounds left in the magazine; at zero Update runs the 3-second reload instead of allowing
    /// fire.
    /// </summary>
    public int bulletCount;//记录弹药量

    /// <summary>
    /// Seconds added up toward a reload; reset to zero once the total passes 3.
    /// </summary>
    private float getBulletTime;//捡子弹时间
    public GameObject getBulletHint;//获取子弹提示
    public Transform gunControl;//枪械集合
    private GunFactoryBase gunFactoryBase;//枪械工厂
    private GameObject gun;
    private Gun attribute;//枪支属性
    public Transform backpacker;//角色背包
    private EquipGun equipGun; // 背包
    private bool firing;//是否开启射击线程
    private bool isCutGun;//是否开启换枪线程

    /// <summary>
    /// Deactivating the GameObject stops its coroutines, so the flags are cleared on every enable,
    /// such as after respawn; otherwise firing and swapping would stay locked. isGetBullet true
    /// forces a reload.
    /// </summary>
    private void OnEnable()
    {
        firing = false;//当玩家死亡的时候及时停止开枪线程，并且初始化为false
        isCutGun = false;
        // 重置为初始状态
        isGetBullet = true;
    }
    private void Awake()
    {
        // The first active object tagged Gun becomes the current gun; its name must be one of the
        // factory's names, or CreatGun returns null.
        gun = GameObject.FindWithTag("Gun");//返回层级下的枪支对象
        muzzle = gun.transform.Find("muzzle");// 查找枪口子物体
        gunFactoryBase = gunControl.GetComponent<GunFactoryBase>();// 生产枪支
        attribute = gunFactoryBase.CreatGun(gun.name);// 获取枪支属性
        bulletCount = 0;//初始化弹药量
        equipGun = backpacker.GetComponent<EquipGun>();
    }
    private void Start()
    {
        // Bones are found by name: bone_5 and bone_7 under the arm, bone_8 under bone_7, and Shou
        // under bone_8. A renamed bone makes Find return null.
        jian_1 = arm.transform.Find("bone_5").GetComponent<Transform>();
        jian_3 = arm.transform.Find("bone_7").GetComponent<Transform>();
        jian_2 = jian_3.Find("bone_8").GetComponent<Transform>();
        shou = jian_2.Find("Shou").GetComponent<Transform>();
        // 获取左手图片
        armBackUp = arm.transform.Find("arm back up").GetComponent<SpriteRenderer>();
        armBackDown = arm.transform.Find("arm back down").GetComponent<SpriteRenderer>();
        armFrontUp = arm.transform.Find("arm front up").GetComponent<SpriteRenderer>();
        armFrontDown = arm.transform.Find("arm front down").GetComponent<SpriteRenderer>();
        
        // Measured before any frame rotates the bones, so it records the rest pose.
        rota = jian_3.rotation.eulerAngles.z - jian_2.rotation.eulerAngles.z;//计算大臂根与小臂的角度差
        armdis = jian_3.position.x - jian_1.position.x;// 计算大臂根与大臂的水平距离
    }
    private void Update()
    {
        // isCutGun stays true through the coroutine's 1-second wait, so further Q presses in that
        // window are ignored.
        if (!isCutGun && Input.GetKeyDown("q"))
        {
            isCutGun = true;
            // 开启换枪协程
            StartCoroutine(CutGun());
        }
        // 持续更新枪支位置和渲染层，防止转动成不自然角度
        gun.transform.position = shou.position;
        miao();
        Towards();
        // 按R手动换弹
        if(!isGetBullet && !getBulletHint.activeInHierarchy && Input.GetKeyDown("r"))
        {
            isGetBullet = true;
        }
        // 弹药量为0或请求换弹时开始换弹
        if (bulletCount == 0 || isGetBullet)
        {
            getBulletTime += Time.deltaTime;
            if(getBulletTime > 3.0f)// 3s后捡子弹
            {
                bulletCount = attribute.GetMagazineCapacity();
                getBulletHint.SetActive(false);
                getBulletTime = 0.0f;
                isGetBullet = false;
            }
            else
            {
                getBulletHint.SetActive(true);
            }
        }
        else if(!firing && Input.GetButtonDown("Fire1"))// 开启线程
        {
            firing = true;
            StartCoroutine(FireCoroutine());
        }
    }

    // 换枪协程
    IEnumerator CutGun()
    {
        // 暂时还无法换弹
        getBulletHint.SetActive(false);
        // Refreshes EquipGun's slot data before the prepared gun name is read.
        equipGun.GetEquipGun();// 获取数据
        if(equipGun.GetPrepareGunName() != null)// 暂存为空，不换枪
        {
            // Activates the child of gunControl named by the prepared slot, re-finds its muzzle
            // and builds fresh stats. A swap therefore always gives a full magazine of the new gun
            // before EquipGun exchanges its slots.
            gun.SetActive(false);
            gun = gunControl.Find(equipGun.GetPrepareGunName()).gameObject;
            gun.SetActive(true);
            muzzle = gun.transform.Find("muzzle");// 查找枪口子物体
            attribute = gunFactoryBase.CreatGun(gun.name);// 获取枪支属性
            bulletCount = attribute.GetMagazineCapacity();
            equipGun.CutEquipGun();// 换枪
        }
        // 等1s后才能再次换枪
        yield return new WaitForSeconds(1.0f);
        isCutGun = false;// 结束线程，继续判断玩家操作
        StopCoroutine("CutGun");
    }

    // 死后刷新时获取当前枪支
    public void SetNowGun()
    {
        // If neither slot holds a gun, the pistol is equipped as default. If only the prepared
        // slot holds one, the slots are swapped so it becomes current. In every branch the
        // magazine is set to 0, so the next Update starts a reload.
        equipGun.GetEquipGun();// 获取数据
        gun.SetActive(false);//禁用当前枪支
        // 无枪支时
        if (equipGun.GetNowGunName() == null && equipGun.GetPrepareGunName() == null)
        {
            equipGun.DefaultGun();
            gun = gunControl.Find("Pixel-Pistol").gameObject;
            gun.SetActive(true);
            muzzle = gun.transform.Find("muzzle");// 查找枪口子物体
            attribute = gunFactoryBase.CreatGun(gun.name);// 获取枪支属性
            bulletCount = 0;
        }
        else
        {
            if (equipGun.GetNowGunName() == null)
            {
                equipGun.CutEquipGun();
                // 换枪，再重新获取数据
                equipGun.GetEquipGun();// 重新获取数据
            }
            gun = gunControl.Find(equipGun.GetNowGunName()).gameObject;
            gun.SetActive(true);
            muzzle = gun.transform.Find("muzzle");// 查找枪口子物体
            attribute = gunFactoryBase.CreatGun(gun.name);// 获取枪支属性
            bulletCount = 0;
        }
    }

    //鼠标瞄准
    private void miao()
    {
        // Repeats Update's hand snap so the gun's screen position read below is current.
        gun.transform.position = shou.position;
        Vector3 mouse = Input.mousePosition;//鼠标坐标
        Vector3 handPosition = Camera.main.WorldToScreenPoint(arm.transform.position);//胳膊坐标
        Vector3 armToMouse = mouse - handPosition;
        // Pushes the aim point 1000 pixels further along the arm-to-mouse direction, so the small
        // offsets between arm pivot, gun and bone_8 barely change their angles. z is zeroed below,
        // so only the 2D direction sets each right axis.
        Vector3 newMouse = mouse + armToMouse.normalized * 1000;
        Vector3 gunPosition = Camera.main.WorldToScreenPoint(gun.transform.position);
        Vector3 gunToMouse = newMouse - gunPosition;
        gunToMouse.z = 0;
        gunToMouse = gunToMouse.normalized;
        gun.transform.right = gunToMouse;//枪朝向鼠标

        Vector3 jian1Position = Camera.main.WorldToScreenPoint(jian_1.position);//jian1坐标
        Vector3 handPosition2 = Camera.main.WorldToScreenPoint(shou.position);
        Vector3 jian1ToHand = handPosition2 - jian1Position;
        jian1ToHand.z = 0;
        jian1ToHand = jian1ToHand.normalized;
        // bone_5 is aimed at the hand rather than the mouse, using the hand position from before
        // this frame's bone_8 rotation.
        jian_1.right = jian1ToHand;//jian1朝向手

        Vector3 jian2Position = Camera.main.WorldToScreenPoint(jian_2.position);//jian2坐标
        Vector3 jian2ToMouse = newMouse - jian2Position;
        jian2ToMouse.z = 0;
        jian2ToMouse = jian2ToMouse.normalized;
        jian_2.right = jian2ToMouse;//jian2朝向鼠标
    }

    //角色翻转
    private void Towards()
    {
        // Facing comes from bone_8's z Euler angle: above 0 and below 90, or above 270 and below
        // 360, faces right. For example 45 and 300 face right and 180 faces left; exactly 0, 90
        // and 270 fall into the left branch.
        float angle = jian_2.rotation.eulerAngles.z;//取小臂角度
        if (angle > 0 && angle < 90 || angle > 270 && angle < 360)
        {
            body.localScale = new Vector3(1, 1, 1);// 角色朝向
            // The sign of y scale flips the gun sprite vertically so it isn't upside down when its
            // right axis points left; x scale is kept.
            gun.transform.localScale = new Vector3(gun.transform.localScale.x, Mathf.Abs(gun.transform.localScale.y), 1);
            //胳膊渲染层级
            armBackUp.sortingOrder = 2;
            armBackDown.sortingOrder = 3;
            armFrontUp.sortingOrder = 12;
            armFrontDown.sortingOrder = 13;
            // 胳膊升降变化
            jian_1.position = new Vector3(jian_3.position.x - armdis, jian_1.position.y, jian_1.position.z);
            //大臂旋转变化
            jian_3.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, jian_2.rotation.eulerAngles.z + rota), 1);
        }
        else
        {
            body.localScale = new Vector3(-1, 1, 1);// 角色朝向左边
            gun.transform.localScale = new Vector3(gun.transform.localScale.x, -Mathf.Abs(gun.transform.localScale.y), 1);
            //胳膊渲染层级
            armBackUp.sortingOrder = 12;
            armBackDown.sortingOrder = 13;
            armFrontUp.sortingOrder = 2;
            armFrontDown.sortingOrder = 3;
            // The extra 0.4 shifts bone_5 right while the body is mirrored.
            jian_1.position = new Vector3(jian_3.position.x - armdis + 0.4f, jian_1.position.y, jian_1.position.z);
            jian_3.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, jian_2.rotation.eulerAngles.z - rota), 1);
        }
    }

    /// <summary>
    /// True while a reload is requested. OnEnable and the R key set it and a finished reload clears
    /// it; it starts true, so the first frames reload.
    /// </summary>
    private bool isGetBullet = true;

    IEnumerator FireCoroutine()
    {
        // Ammo and the held button are checked again after each wait, so releasing Fire1 stops the
        // burst within one firing interval. For example, a grade-0 SMG waits 0.2 s per shot and
        // empties 30 rounds in about 6 s.
        while (bulletCount > 0 && Input.GetButton("Fire1"))
        {
            // 启动子弹发射线程，传入实例化位置
            BulletManager.instance.FireMultipleBullets(muzzle, attribute);
            bulletCount--;
            yield return new WaitForSeconds(attribute.GetFiringInterval());
        }
        // Clearing the flag lets Update start a new burst on the next press.
        firing = false;//子弹打完，发射线程关闭
        StopCoroutine("FireCoroutine");
    }
    public int GetBulletCount() { return bulletCount; }
}
