/*
 * Submachine gun stats. Each grade adds 20% damage and removes 0.01 s of interval and 0.0025
 * spread, plus one round per two grades; grade 2 gives 1.4 damage, 0.18 s, 31 rounds and 0.075
 * spread.
 */
using UnityEngine;

/// <summary>
/// 机关枪
/// </summary>
public class SMG : Gun
{
    private float damageSMG = 1.0f;
    private float bulletSpeedSMG = 40;
    private float firingIntervalSMG = 0.2f;
    private int magazineCapacitySMG = 30;
    private float scatteringRangeSMG = 0.08f;
    private int amountSMG = 1;
    public SMG(int grade)
    {
        damageSMG *= 1 + grade * 0.2f;
        firingIntervalSMG -= grade * 0.01f;
        magazineCapacitySMG += (int)Mathf.Floor(grade * 0.5f);
        scatteringRangeSMG -= grade * 0.0025f;
        SetAttribute(damageSMG, bulletSpeedSMG, firingIntervalSMG, magazineCapacitySMG, scatteringRangeSMG, amountSMG);
    }
}
