/// <summary>
/// 枪支属性类
/// </summary>
public class Gun
{
    /// <summary>
    /// These values are set only through SetAttribute, which each weapon subclass calls from its
    /// constructor with grade-scaled numbers.
    /// </summary>
    private float damage;// 伤害
    private float bulletSpeed;// 子弹速度
    private float firingInterval; // 开枪间隔
    /// <summary>
    /// Aim refills bulletCount to this on reload and on a weapon swap.
    /// </summary>
    private int magazineCapacity;// 弹匣容量
    private float scatteringRange;// 散射范围
    private int amount;//一次发射子弹数量

    // 设置属性
    public void SetAttribute(float damage,float bulletSpeed,float firingInterval,int magazineCapacity,float scatteringRange,int amount)
    {
        this.damage = damage;// 伤害
        this.bulletSpeed = bulletSpeed;// 子弹速度
        this.firingInterval = firingInterval; // 开枪间隔
        this.magazineCapacity = magazineCapacity;// 弹匣容量
        this.scatteringRange = scatteringRange;// 散射范围
        this.amount = amount;// 一次发射子弹数量
    }
    public float GetDamage() { return damage; }
    public float GetBulletSpeed() { return bulletSpeed; }
    /// <summary>
    /// Aim waits this many seconds between shots while Fire1 is held.
    /// </summary>
    public float GetFiringInterval() { return firingInterval; }
    public int GetMagazineCapacity() { return magazineCapacity; }
    public float GetScatteringRange() { return scatteringRange; }
    public int GetAmount() { return amount; }
}
