/*
 * Keeps a grade per weapon name and builds Gun stat objects scaled by that grade. Awake registers
 * the four names at grade 0. CreatGun maps a name to its subclass and returns null for any other
 * name. SetGunGrade replaces the whole dictionary, so a loaded one must hold every name CreatGun
 * may be asked for.
 */
using System.Collections.Generic;
using UnityEngine;
// 创建枪支工厂
public class GunFactoryBase : MonoBehaviour
{
    // 保存枪支名称和等级的字典
    private Dictionary<string, int> gunGrade = new Dictionary<string, int>();

    private void Awake()
    {
        // 初始化字典
        gunGrade.Add("Pixel-Pistol", 0);
        gunGrade.Add("Pixel-Rifle", 0);
        gunGrade.Add("Pixel-SMG", 0);
        gunGrade.Add("Pixel-ShotGun", 0);
    }
    /// <summary>
    /// Returns the live dictionary, so changes made by the caller affect this factory.
    /// </summary>
    public Dictionary<string, int> GetGunGrade(){ return gunGrade; }

    public void SetGunGrade(Dictionary<string, int> gunGrade)
    {
        this.gunGrade = gunGrade;
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException.
    /// </summary>
    public int GetGunGrade(string name) { return gunGrade[name]; }
    public void UpGunGrade(string name) { gunGrade[name]++; }
    public Gun CreatGun(string name)
    {
        Gun gun = null;// 生产的枪支
        // 按照名字生产指定枪支
        switch (name)
        {
            case "Pixel-Pistol":
                gun = new Pistol(gunGrade[name]);
                break;
            case "Pixel-Rifle":
                gun = new Rifle(gunGrade[name]);
                break;
            case "Pixel-SMG":
                gun = new SMG(gunGrade[name]);
                break;
            case "Pixel-ShotGun":
                gun = new ShotGun(gunGrade[name]);
                break;
        }
        return gun;
    }
}
