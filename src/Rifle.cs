/*
 * Rifle stats. Each grade adds 20% damage and removes 0.01 s of interval and 0.002 spread, and
 * every two grades add a round; grade 3 gives 2.4 damage, 0.27 s, 26 rounds and 0.044 spread.
 */
using UnityEngine;

/// <summary>
/// 步槍
/// </summary>
public class Rifle : Gun
{
    private float damageRifle = 1.5f;
    private float bulletSpeedRifle = 30;
    private float firingIntervalRifle = 0.3f;
    private int magazineCapacityRifle = 25;
    private float scatteringRangeRifle = 0.05f;
    private int amountRifle = 1;
    public Rifle(int grade)
    {
        damageRifle *= 1 + grade * 0.2f;
        firingIntervalRifle -= grade * 0.01f;
        magazineCapacityRifle += (int)Mathf.Floor(grade * 0.5f);
        scatteringRangeRifle -= grade * 0.002f;
        SetAttribute(damageRifle,bulletSpeedRifle,firingIntervalRifle,magazineCapacityRifle,scatteringRangeRifle,amountRifle);
    }
}
