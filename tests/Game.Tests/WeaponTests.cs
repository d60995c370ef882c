/*
 * Tests of the guns: GunFactoryBase's stats per grade, aiming at the mouse, firing pooled bullets
 * from the muzzle, reload timing, the shotgun's spread, bullet hits and recycling, swapping to the
 * spare gun, and the upgrade shop. Loaded waits 155 frames because the level starts with an empty
 * magazine. The tests read Aim, the textures in the backpack slots and the active bullets under
 * BulletManager.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WeaponTests
{
    /// <summary>
    /// Aim on the player's arm holds the bullet count of the drawn gun.
    /// </summary>
    static Aim Aim => Play.Get<Aim>("Player/Arm");

    static bool Drawn(string gun) => Host.Find("Player/Guns/" + gun).activeSelf;

    /// <summary>
    /// A slot's gun is the texture on its RawImage, and the texture's name is the gun's name.
    /// </summary>
    static RawImage Slot(string slot) => Play.Get<RawImage>("Ui/Backpacker/" + slot + "/Image");

    /// <summary>
    /// GunTexture holds one texture per gun. Assigning one to a slot is how these tests hand the
    /// player a gun.
    /// </summary>
    static Texture GunTexture(string gun) => Play.Get<RawImage>("GunTexture/" + gun).texture;

    /// <summary>
    /// A dot product over x and y only, used to compare 2D directions.
    /// </summary>
    static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y;

    /// <summary>The level with the first magazine loaded (the level starts with an empty one).</summary>
    static void Loaded()
    {
        Play.Level();
        Play.Run("frames 155");
    }

    [Fact]
    public void FactoryBuildsEachGunByNameWithItsGradesStats()
    {
        Play.Start(0);
        GunFactoryBase factory = new GameObject("Guns").AddComponent<GunFactoryBase>();
        // After two upgrades, the rifle's stats below are its grade-2 values.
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
        // A name the factory doesn't know gives null.
        Assert.Null(factory.CreatGun("Laser"));
    }

    [Fact]
    public void MouseAimsTheGunFire1ShootsFromTheMuzzleAndRReloads()
    {
        Loaded();
        Play.Run("mouse 1500 800\nframes 2");
        Transform gun = Host.Find("Player/Guns/Pixel-Pistol").transform;
        Vector3 toMouse = (new Vector3(1500, 800) - Camera.main.WorldToScreenPoint(gun.position)).normalized;
        // The gun's right axis must lie within about 11 degrees of the screen direction from the
        // gun to the mouse.
        Assert.True(Dot(gun.right, toMouse) > 0.98f);
        Assert.Equal(1, Host.Find("Player/Body").transform.localScale.x);

        Play.Run("press Fire1\nframes 1");
        Bullet bullet = Assert.Single(Play.Live<Bullet>("BulletManager"));
        // One pistol shot uses one of nine rounds. The bullet starts at the muzzle with speed 25
        // and damage 1.
        Assert.Equal(8, Aim.GetBulletCount());
        Assert.True((bullet.transform.position - gun.Find("muzzle").position).magnitude < 0.01f);
        Vector2 velocity = bullet.GetComponent<Rigidbody2D>().velocity;
        Assert.Equal(25, velocity.magnitude, 3);
        Assert.True(Dot(velocity.normalized, gun.right) > 0.99f);
        Assert.Equal(1, bullet.damage);

        // Pressing r shows the reload hint. The count is still 8 after 146 frames and back to 9 by
        // 152 frames, when the hint is gone.
        Play.Run("press r\nframes 1");
        Assert.True(Host.Find("Ui/StatusBar/GetBulletHint").activeSelf);
        Play.Run("frames 145");
        Assert.Equal(8, Aim.GetBulletCount());
        Play.Run("frames 6");
        Assert.Equal(9, Aim.GetBulletCount());
        Assert.False(Host.Find("Ui/StatusBar/GetBulletHint").activeSelf);

        Play.Run("mouse 300 800\nframes 2");
        Assert.Equal(-1, Host.Find("Player/Body").transform.localScale.x);
    }

    [Fact]
    public void AnEmptiedMagazineReloadsToCapacityAfterThreeSeconds()
    {
        Loaded();
        // 205 frames of held fire empty all nine rounds. The magazine is full again 151 frames
        // after the count reaches 0.
        Play.Run("mouse 1500 300\nhold Fire1\nframes 205\nrelease Fire1\nframes 1");
        Assert.Equal(0, Aim.GetBulletCount());
        Assert.True(Host.Find("Ui/StatusBar/GetBulletHint").activeSelf);
        Play.Run("frames 151");
        Assert.Equal(9, Aim.GetBulletCount());
    }

    [Fact]
    public void ShotgunFiresFivePelletsWithinItsSpreadForOneShell()
    {
        Play.Level();
        // Putting the shotgun texture in NowGun and calling SetNowGun draws the shotgun. After
        // loading, one shot spends a single shell of its 10.
        Slot("NowGun").texture = GunTexture("Pixel-ShotGun");
        Aim.SetNowGun();
        Play.Run("frames 155\nmouse 1500 300\nframes 2\npress Fire1\nframes 1");
        Assert.Equal(9, Aim.GetBulletCount());
        Vector3 aim = Host.Find("Player/Guns/Pixel-ShotGun/muzzle").transform.right;
        Vector2[] pellets = Play.Live<Bullet>("BulletManager").Select(b => b.GetComponent<Rigidbody2D>().velocity).ToArray();
        Assert.Equal(5, pellets.Length);
        Assert.All(pellets, v => Assert.Equal(50, v.magnitude, 3));
        Assert.All(pellets, v => Assert.True(Dot(v.normalized, aim) > 0.98f));
        // The five pellets all move at speed 50, each within about 11 degrees of the muzzle's aim,
        // and each with a different vertical speed.
        Assert.Equal(5, pellets.Select(v => v.y).Distinct().Count());
    }

    [Fact]
    public void BulletHurtsAndPushesAnEnemyAndGoesBack()
    {
        Play.Level();
        Play.MoveTo(88);
        Play.Run("frames 155");
        Enemie pig = Play.Get<Enemie>("EnemiesPool/AngryPig(Clone)/AngryPig");
        Vector3 target = Camera.main.WorldToScreenPoint(pig.transform.position);
        // The mouse is set to the pig's screen position, so the single bullet flies at it.
        Play.Run($"mouse {target.x:F0} {target.y:F0}\nframes 2\npress Fire1\nframes 1");
        GameObject bullet = Assert.Single(Play.Live<Bullet>("BulletManager")).gameObject;
        // The test steps up to 40 frames until the bullet returns to the pool. The hit leaves the
        // pig at 4 HP and moving in +x.
        for (int i = 0; i < 40 && bullet.activeSelf; i++) Play.Run("frames 1");
        Assert.False(bullet.activeSelf);
        Assert.Equal(4, pig.HP);
        Assert.True(pig.GetComponent<Rigidbody2D>().velocity.x > 0);
    }

    [Fact]
    public void BulletGoesBackOnGroundAtOnceAndWhenLeavingTheView()
    {
        Loaded();
        // Aiming at the bottom of the screen sends the bullet into the ground, and it is gone two
        // frames later.
        Play.Run("mouse 1100 0\nframes 2\npress Fire1\nframes 1");
        Assert.Single(Play.Live<Bullet>("BulletManager"));
        Play.Run("frames 2");
        Assert.Empty(Play.Live<Bullet>("BulletManager"));

        // Aimed up and right, the bullet is still active after 30 frames and gone six frames
        // later.
        Play.Run("mouse 1500 300\nframes 30\npress Fire1\nframes 30");
        Assert.Single(Play.Live<Bullet>("BulletManager"));
        Play.Run("frames 6");
        Assert.Empty(Play.Live<Bullet>("BulletManager"));
    }

    [Fact]
    public void QSwapsToTheSpareGunFullOnceASecondAndNotWithAnEmptySpare()
    {
        Loaded();
        // q draws the rifle with a full 25-round magazine and swaps the two slot textures.
        Play.Run("press q\nframes 1");
        Assert.True(Drawn("Pixel-Rifle"));
        Assert.False(Drawn("Pixel-Pistol"));
        Assert.Equal(25, Aim.GetBulletCount());
        Assert.Equal(("Pixel-Rifle", "Pixel-Pistol"), (Slot("NowGun").texture.name, Slot("PrepareGun").texture.name));

        // Swapping is limited to once a second. q after 11 frames is ignored, while after 52
        // frames the pistol comes back with its full nine rounds.
        Play.Run("frames 10\npress q\nframes 1");
        Assert.True(Drawn("Pixel-Rifle"));
        Play.Run("frames 40\npress q\nframes 1");
        Assert.True(Drawn("Pixel-Pistol"));
        Assert.Equal(9, Aim.GetBulletCount());

        // With the spare slot empty, q does nothing, and the pistol keeps its 8 rounds.
        Slot("PrepareGun").texture = null;
        Play.Run("mouse 1500 300\nframes 50\npress Fire1\nframes 1\npress q\nframes 1");
        Assert.True(Drawn("Pixel-Pistol"));
        Assert.Equal(8, Aim.GetBulletCount());
        Assert.Equal("Pixel-Pistol", Slot("NowGun").texture.name);
    }

    [Fact]
    public void ShopListsOwnedGunsOnceUpgradesWithMoneyOnlyAndResumesOnClose()
    {
        Loaded();
        Play.Player.money = 350;
        Play.Get<RawImage>("Ui/Backpacker/Plaids/Plaid1/Image").texture = GunTexture("Pixel-SMG");
        Play.Get<RawImage>("Ui/Backpacker/Plaids/Plaid2/Image").texture = GunTexture("Pixel-Pistol");
        Host.Find("Ui/GunGrade").SetActive(true);
        Assert.Equal(0, Time.timeScale);
        // Opening the shop pauses time and disables both the player and Aim.
        Assert.False(Play.Player.enabled || Aim.enabled);
        string content = "Ui/GunGrade/Scroll View/Viewport/Content/";
        // Each owned gun is listed once, even though the pistol is both drawn and in Plaid2.
        Assert.Equal(new[] { "Pixel-Pistol", "Pixel-Rifle", "Pixel-SMG" }, Host.Find(content.TrimEnd('/')).GetComponentsInChildren<RawImage>().Select(r => r.texture.name));
        Assert.Contains($"Text {content}Pixel-Rifle/Money: 100", Play.Run("look"));

        // The rifle's upgrades cost 100 and then 200 (grade 2 shows 300 next), leaving 50 of the
        // 350. That is too little for the pistol's 100, so the pistol stays at grade 0.
        Play.Run($"click {content}Pixel-Rifle/Button\nclick {content}Pixel-Rifle/Button\nclick {content}Pixel-Pistol/Button");
        Assert.Equal(50, Play.Player.money);
        Assert.Equal(2, Play.Get<GunFactoryBase>("Player/Guns").GetGunGrade("Pixel-Rifle"));
        string shop = Play.Run("look");
        Assert.Contains($"Text {content}Pixel-Rifle/Grade: 2\nText {content}Pixel-Rifle/Money: 300", shop);
        Assert.Contains($"Text {content}Pixel-Pistol/Grade: 0\nText {content}Pixel-Pistol/Money: 100", shop);

        Play.Run("click Ui/GunGrade/Close\nframes 1");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Play.Player.enabled && Aim.enabled);
        Play.Run("press q\nframes 1");
        // After the shop closes, swapping to the rifle gives its grade-2 capacity of 26.
        Assert.Equal(26, Aim.GetBulletCount());
    }
}
