/// <summary>
/// 手槍
/// </summary>
public class Pistol : Gun
{
    // 配置属性
    private float damagePistol = 1.0f;
    private float bulletSpeedPistol = 25.0f;
    private float firingIntervalPistol = 0.50f;
    private int magazineCapacityPistol = 9;
    private float scatteringRangePistol = 0.02f;
    private int amountPistol = 1;
    public Pistol(int grade)
    {
        // Each grade adds 20% damage, removes 0.02 s of interval and adds one round; grade 3 gives
        // 1.6 damage, 0.44 s and 12 rounds.
        damagePistol *= 1.0f + grade * 0.2f;
        firingIntervalPistol -= grade * 0.02f;
        magazineCapacityPistol += grade;
        // 创建并初始化
        SetAttribute(damagePistol,bulletSpeedPistol,firingIntervalPistol,magazineCapacityPistol,scatteringRangePistol, amountPistol);
    }
}
