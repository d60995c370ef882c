using UnityEngine;
using Xunit;

public class WeaponTests
{
    [Fact]
    public void FactoryBuildsEachGunByNameWithItsGradesStats()
    {
        Play.Start(0);
        GunFactoryBase factory = new GameObject("Guns").AddComponent<GunFactoryBase>();
        factory.UpGunGrade("Pixel-Rifle");
        factory.UpGunGrade("Pixel-Rifle");

        Gun pistol = factory.CreatGun("Pixel-Pistol");
        Assert.Equal((1f, 25f, 0.5f, 9, 0.02f, 1), (pistol.GetDamage(), pistol.GetBulletSpeed(), pistol.GetFiringInterval(), pistol.GetMagazineCapacity(), pistol.GetScatteringRange(), pistol.GetAmount()));
        Gun rifle = factory.CreatGun("Pixel-Rifle");
        Assert.Equal(2.1f, rifle.GetDamage(), 4);
        Assert.Equal(0.28f, rifle.GetFiringInterval(), 4);
        Assert.Equal(26, rifle.GetMagazineCapacity());
        Assert.Equal(0.046f, rifle.GetScatteringRange(), 4);
        Gun smg = factory.CreatGun("Pixel-SMG");
        Assert.Equal((1f, 40f, 30, 1), (smg.GetDamage(), smg.GetBulletSpeed(), smg.GetMagazineCapacity(), smg.GetAmount()));
        Gun shotgun = factory.CreatGun("Pixel-ShotGun");
        Assert.Equal((50f, 10, 5), (shotgun.GetBulletSpeed(), shotgun.GetMagazineCapacity(), shotgun.GetAmount()));
        Assert.Null(factory.CreatGun("Laser"));
    }
}
