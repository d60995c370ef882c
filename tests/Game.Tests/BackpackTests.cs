/*
 * Checks the backpack screen through scripted host commands: b opens it and disables the player
 * and its arm's Aim, drags between slot images move gun textures, and b again closes it and equips
 * the gun in NowGun. Slot reads a slot by its image's texture name. The last test checks that
 * Gather, Save and Loading keep b from opening it.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BackpackTests
{
    static Aim Aim => Play.Get<Aim>("Player/Arm");

    static GameObject Backpack => Host.Find("Ui/Backpacker");

    /// <summary>
    /// Null for an empty slot, whose image has no texture.
    /// </summary>
    static string Slot(string slot) => Play.Get<RawImage>("Ui/Backpacker/" + slot + "/Image").texture?.name;

    [Fact]
    public void BOpensThePausedBackpackDragSwapsAndClosingDrawsTheCurrentGun()
    {
        Play.Level();
        Play.OpenFirstChest();
        Play.Run("frames 5\npress b\nframes 1");
        Assert.True(Backpack.activeSelf);
        Assert.False(Host.Find("Ui/StatusBar/GetBulletHint").activeSelf);
        Assert.False(Play.Player.enabled || Aim.enabled);

        // Dropping Plaid1 on NowGun swaps them, making the SMG current and moving the pistol to
        // Plaid1; Plaid2 dropped on the status bar, which is no slot, must end up back under
        // Plaid2.
        Play.Run("drag Ui/Backpacker/Plaids/Plaid1/Image Ui/Backpacker/NowGun/Image\ndrag Ui/Backpacker/Plaids/Plaid2/Image Ui/StatusBar");
        Assert.Equal(("Pixel-SMG", "Pixel-Pistol"), (Slot("NowGun"), Slot("Plaids/Plaid1")));
        Assert.Equal("Plaid2", Play.Get<RawImage>("Ui/Backpacker/Plaids/Plaid2/Image").transform.parent.name);

        string look = Play.Run("press b\nframes 1\nlook");
        Assert.False(Backpack.activeSelf);
        Assert.True(Play.Player.enabled && Aim.enabled);
        Assert.True(Host.Find("Player/Guns/Pixel-SMG").activeSelf);
        Assert.False(Host.Find("Player/Guns/Pixel-Pistol").activeSelf);
        Assert.Contains("RawImage Ui/StatusBar/NowGun/Image: Pixel-SMG\nRawImage Ui/StatusBar/PrepareGun/Image: Pixel-Rifle\n", look);
    }

    [Fact]
    public void ClosingWithOnlyTheSpareFilledSwapsItInAndWithBothEmptyDrawsThePistol()
    {
        Play.Level();
        // NowGun is emptied while a rifle waits in PrepareGun; closing must move the rifle in and
        // leave the spare empty.
        string look = Play.Run("press b\nframes 1\ndrag Ui/Backpacker/NowGun/Image Ui/Backpacker/Plaids/Plaid2/Image\nframes 1\nlook");
        Assert.Contains("RawImage Ui/StatusBar/NowGun/Image: none (transparent)", look);
        Play.Run("press b\nframes 1");
        Assert.Equal(("Pixel-Rifle", null), (Slot("NowGun"), Slot("PrepareGun")));
        Assert.True(Host.Find("Player/Guns/Pixel-Rifle").activeSelf);

        // With both slots empty, closing puts the pistol under NowGun and draws it.
        Play.Run("press b\nframes 1\ndrag Ui/Backpacker/NowGun/Image Ui/Backpacker/Plaids/Plaid3/Image\npress b\nframes 1");
        Assert.Same(Play.Get<EquipGun>("Ui/Backpacker").pixel_Pistol.parent, Host.Find("Ui/Backpacker/NowGun").transform);
        Assert.Equal("Pixel-Pistol", Slot("NowGun"));
        Assert.True(Host.Find("Player/Guns/Pixel-Pistol").activeSelf);
        Assert.False(Host.Find("Player/Guns/Pixel-Rifle").activeSelf);
    }

    [Fact]
    public void Fire1ClosesGatherAndSaveAndLoadingFillsThenFreesThePlayer()
    {
        Play.Level();
        foreach (string view in new[] { "Ui/Gather", "Ui/Save" })
        {
            Host.Find(view).SetActive(true);
            Play.Run("press b\nframes 5");
            Assert.True(Host.Find(view).activeSelf && !Backpack.activeSelf);
            Play.Run("press Fire1\nframes 1");
            Assert.False(Host.Find(view).activeSelf);
        }

        Host.Find("Ui/Loading").SetActive(true);
        // After 25 frames Loading reads 50% with the player still held, and 30 more frames close
        // it.
        Assert.Contains("Text Ui/Loading/Text: 50%", Play.Run("press b\nframes 25\nlook"));
        Assert.False(Play.Player.enabled || Backpack.activeSelf);
        Play.Run("frames 30");
        Assert.False(Host.Find("Ui/Loading").activeSelf);
        Assert.True(Play.Player.enabled);
    }
}
