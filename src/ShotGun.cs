/*
 * Shotgun stats with five projectiles per shot. Each grade adds 10% damage and removes 0.01 s of
 * interval and 0.005 spread, plus one round per two grades; grade 4 gives 1.4 damage, 0.56 s, 12
 * rounds and 0.18 spread.
 */
using UnityEngine;

/// <summary>
/// 霰弹槍
/// </summary>
public class ShotGun : Gun
{
    private float damageShotGun = 1.0f;
    private float bulletSpeedShotGun = 50;
    private float firingIntervalShotGun = 0.6f;
    private int magazineCapacityShotGun = 10;
    private float scatteringRangeShotGun = 0.2f;
    private int amountShotGun = 5;
    public ShotGun(int grade)
    {
        damageShotGun *= 1 + grade * 0.1f;
        firingIntervalShotGun -= grade * 0.01f;
        magazineCapacityShotGun += (int)Mathf.Floor(grade * 0.5f);
        scatteringRangeShotGun -= grade * 0.005f;
        SetAttribute(damageShotGun, bulletSpeedShotGun, firingIntervalShotGun, magazineCapacityShotGun, scatteringRangeShotGun, amountShotGun);
    }
}
