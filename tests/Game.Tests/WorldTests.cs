/*
 * Tests of objects in the level: the first treasure chest's reward and gather view, a chest
 * without rewards, the teleporter and its cooldown, coin drops and how long they last, and the
 * chair checkpoint with saving and loading. The save tests work with saveGame.txt under
 * Application.dataPath, which Play.Start points at a new temporary folder. The last test reads the
 * file directly with DataContractSerializer.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    [Fact]
    public void ChestPaysOnceIntoTheNextFreeSlotAndShowsTheGatherView()
    {
        Play.Level();
        Play.MoveTo(10);
        Assert.True(Host.Find("TreasureBox/Hint").activeSelf);
        // Opening the chest gives 50 money and puts the SMG and the shotgun in the first two free
        // backpack slots. The gather view shows the SMG.
        string opened = Play.Run("press Interaction\nframes 1\nlook");
        Assert.Contains("Text Ui/Gather/Money/Number: 50", opened);
        Assert.Contains("RawImage Ui/Gather/Gun: Pixel-SMG\n", opened);
        Assert.DoesNotContain("TreasureBox/Hint", opened);
        Assert.Equal(("Pixel-SMG", "Pixel-ShotGun"), (Play.Get<RawImage>("Ui/Backpacker/Plaids/Plaid1/Image").texture.name, Play.Get<RawImage>("Ui/Backpacker/Plaids/Plaid2/Image").texture.name));
        Assert.True(Play.Get<Animator>("TreasureBox").GetBool("IsOpen"));
        Play.Run("frames 1");
        // The chest's 50 experience passes the 30 needed at grade 1, giving grade 2 with 20 left.
        Assert.Equal((50, 2, 20), (Play.Player.money, Play.Player.grade, Play.Player.experience));

        // A second Interaction pays nothing more.
        Play.Run("press Fire1\nframes 1\npress Interaction\nframes 1");
        Assert.Equal(50, Play.Player.money);
        Assert.False(Host.Find("Ui/Gather").activeSelf);
    }

    [Fact]
    public void ChestWithoutRewardsHidesTheGatherImage()
    {
        Play.Level();
        // This chest is inactive until the test turns it on. It gives 200 money and no gun, so the
        // gather image is transparent.
        Host.Find("RinoZone/TreasureBox").SetActive(true);
        Play.MoveTo(268);
        string opened = Play.Run("press Interaction\nframes 1\nlook");
        Assert.Contains("Text Ui/Gather/Money/Number: 200", opened);
        Assert.Contains("RawImage Ui/Gather/Gun: none (transparent)", opened);
    }

    [Fact]
    public void TeleporterMovesThePlayerWithTheLoadingViewThenCoolsDown()
    {
        Play.Level();
        Play.Run("frames 150");
        Play.MoveTo(42);
        Assert.True(Host.Find("Teleporter/Hint").activeSelf);
        // From x 42 the player is moved to 60 and the Loading view shows. A second use right away
        // does not move the player.
        Play.Run("press Interaction\nframes 1");
        Assert.Equal(60, Host.Find("Player").transform.position.x, 1);
        Assert.True(Host.Find("Ui/Loading").activeSelf);

        Play.MoveTo(42);
        Play.Run("press Interaction\nframes 1");
        Assert.Equal(42, Host.Find("Player").transform.position.x, 1);
    }

    [Fact]
    public void KilledEnemyDropsCoinsPickedUpOnceOrGoneAfter180s()
    {
        Play.Level();
        Play.MoveTo(95);
        Play.Get<Enemie>("EnemiesPool/AngryPig(Clone)/AngryPig").HP = 0;
        Play.MoveTo(60);
        // With HP at 0, the UnActive event drops the pig's coins.
        Play.Run("event EnemiesPool/AngryPig(Clone)/AngryPig UnActive\nframes 100");
        Money[] coins = Play.Live<Money>("MoneyPool");
        Assert.NotEmpty(coins);
        foreach (Money coin in coins)
        {
            int before = Play.Player.money;
            Play.MoveTo(coin.transform.position.x);
            // Each coin adds 1 to 4 and is picked up once. At the end money equals experience, so
            // each coin adds the same to both.
            Assert.InRange(Play.Player.money - before, 1, 4);
            Assert.False(coin.gameObject.activeSelf);
        }
        Assert.Equal(Play.Player.money, Play.Player.experience);

        Play.MoveTo(60);
        // Five coins dropped directly are still there after 8900 frames and gone 150 frames later,
        // around the 180 seconds of the test's name.
        MoneyPool.instance.DropMoneys(Host.Find("EnemiesPool/AngryPig(Clone)").transform, 5);
        Play.Run("frames 8900");
        Assert.NotEmpty(Play.Live<Money>("MoneyPool"));
        Play.Run("frames 150");
        Assert.Empty(Play.Live<Money>("MoneyPool"));
    }

    [Fact]
    public void ChairSavesOncePerVisitAndContinueRestoresTheSavedState()
    {
        Play.Level();
        Play.OpenFirstChest();
        Play.Get<GunFactoryBase>("Player/Guns").UpGunGrade("Pixel-Pistol");
        Play.Get<GunFactoryBase>("Player/Guns").UpGunGrade("Pixel-Pistol");
        // The state to be saved: the chest opened, the pistol at grade 2, the blacksmith at text
        // count 2 and HP at 3.
        Play.Get<Npc>("Blacksmith").SetTextCount(2);
        Play.Player.HP = 3;
        Play.MoveTo(18);
        string saved = Play.Run("press Interaction\nframes 1\nlook");
        // Sitting heals the player to the grade-2 maximum of 12.
        Assert.Equal(12, Play.Player.HP);
        Assert.Contains("Text Ui/Save/Text: Saved", saved);
        Assert.DoesNotContain("Chair/Hint", saved);
        string file = Path.Combine(Application.dataPath, "saveGame.txt");
        // After the file is deleted, pressing again writes nothing. The chair saves once per
        // visit, and walking to 30 and back allows another save.
        File.Delete(file);
        Play.Run("press Interaction\nframes 1");
        Assert.False(File.Exists(file));
        Play.MoveTo(30);
        Play.MoveTo(18);
        Play.Run("press Interaction\nframes 1");
        Assert.True(File.Exists(file));

        Host.Load(0);
        // Continue restores grade, HP, money, position, the opened chest with its collider off,
        // the backpack and the blacksmith's count. The grade-2 pistol then holds 11 rounds.
        Play.Run("click Menu/Panel/Continue\nframes 200");
        PlayerController p = Play.Player;
        Assert.Equal((2, 12f, 12f, 50), (p.grade, p.maxHp, p.HP, p.money));
        Assert.Equal(new Vector3(18, 1, 0), Host.Find("Player").transform.position);
        Assert.True(Play.Get<Animator>("TreasureBox").GetBool("IsOpenIdle"));
        Assert.False(Play.Get<BoxCollider2D>("TreasureBox").enabled);
        Assert.Equal("Pixel-ShotGun", Play.Get<RawImage>("Ui/Backpacker/Plaids/Plaid2/Image").texture.name);
        Assert.Equal(2, Play.Get<Npc>("Blacksmith").GetTextCount());
        Assert.Contains("BulletCount: 子弹数；11", Play.Run("frames 200\nlook"));
    }

    [Fact]
    public void SaveKeepsBothSlotsWhenOneIsEmpty()
    {
        Play.Level();
        Play.OpenFirstChest();
        // Pressing b opens the backpack. Dragging the spare gun into Plaid3 leaves PrepareGun
        // empty.
        Play.Run("press b\nframes 1\ndrag Ui/Backpacker/PrepareGun/Image Ui/Backpacker/Plaids/Plaid3/Image\npress b\nframes 1");
        Play.MoveTo(18);
        Play.Run("press Interaction\nframes 1\npress Fire1\nframes 1");
        using (FileStream file = File.OpenRead(Path.Combine(Application.dataPath, "saveGame.txt")))
            Assert.Equal(new[] { "Pixel-Pistol", null }, ((Save)new DataContractSerializer(typeof(Save)).ReadObject(file)).equipGunImage);

        Play.Run("press b\nframes 1\ndrag Ui/Backpacker/Plaids/Plaid1/Image Ui/Backpacker/NowGun/Image\npress b\nframes 1");
        Assert.Equal("Pixel-SMG", Play.Get<RawImage>("Ui/Backpacker/NowGun/Image").texture.name);
        // After the SMG is dragged in, DieLoadGame reloads the save, which brings back the drawn
        // pistol and the empty spare slot.
        Play.Run("event Player DieLoadGame\nframes 60");
        Assert.Equal("Pixel-Pistol", Play.Get<RawImage>("Ui/Backpacker/NowGun/Image").texture.name);
        Assert.Null(Play.Get<RawImage>("Ui/Backpacker/PrepareGun/Image").texture);
        Assert.True(Host.Find("Player/Guns/Pixel-Pistol").activeSelf);
    }
}
