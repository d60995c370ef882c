/*
 * Checks of the player in the level: running, a single jump, climbing, the camera following,
 * facing the mouse, contact damage with its invulnerability window, regeneration, levelling, the
 * money display, and death with revival from the save. HoldEnemiesAtThePlayer disables the named
 * enemies and parks them at the player's feet, so touch damage can be counted frame by frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void RunsJumpsOnceLandsClimbsIsFollowedAndFacesTheMouse()
    {
        Play.Level();
        Transform player = Host.Find("Player").transform;
        Animator body = Play.Get<Animator>("Player/Body");
        // 25 frames of full Horizontal input take the player from x 0 to about 5.
        Play.Run("axis Horizontal 1\nframes 25");
        Assert.Equal(5, player.position.x, 1);
        Assert.True(body.GetBool("isRun"));

        // The second Jump, pressed in the air, is ignored, so 30 frames later the player is close
        // to the ground. A jump after landing rises to between 3 and 5.
        Play.Run("axis Horizontal 0\npress Jump\nframes 10\npress Jump\nframes 30");
        Assert.True(body.GetBool("isJump"));
        Assert.InRange(player.position.y, 1, 2);
        Play.Run("frames 10\npress Jump\nframes 10");
        Assert.InRange(player.position.y, 3, 5);
        Play.Run("frames 100");
        Vector3 camera = Host.Find("MainCamera").transform.position;
        Assert.Equal(player.position.x, camera.x, 1);
        // The camera follows at the player's x and 5 units above.
        Assert.Equal(player.position.y + 5, camera.y, 1);

        // At x -10 the player can climb: gravity is off, holding up reaches y 6, holding down
        // reaches y 4, and moving sideways restores a gravity scale of 5.
        Play.MoveTo(-10);
        Rigidbody2D rb = Play.Get<Rigidbody2D>("Player");
        Assert.Equal(0, rb.gravityScale);
        Play.Run("axis Vertical 1\nframes 50\naxis Vertical 0");
        Assert.Equal(6, player.position.y, 1);
        Play.Run("axis Vertical -1\nframes 20\naxis Vertical 0");
        Assert.Equal(4, player.position.y, 1);
        Play.Run("axis Horizontal 1\nframes 10\naxis Horizontal 0");
        Assert.Equal(5, rb.gravityScale);

        // With the mouse at the left screen edge, Body's x scale flips to -1. With it on the
        // right, the scale goes back to 1.
        Play.Run("mouse 0 540\nframes 2");
        Assert.Equal(-1, Host.Find("Player/Body").transform.localScale.x);
        Play.Run("mouse 1900 540\nframes 2");
        Assert.Equal(1, Host.Find("Player/Body").transform.localScale.x);
    }

    [Fact]
    public void TouchHurtsRegenLevellingAndTheHudShowIt()
    {
        Play.Level();
        PlayerController p = Play.Player;
        // One pig touch costs 1 of 10 HP, and the slider shows 0.9.
        HoldEnemiesAtThePlayer(95, "AngryPig");
        string hurt = Play.Run("frames 1\nlook");
        Assert.Contains("Text Ui/StatusBar/Lifebar/HPText: 9/10", hurt);
        Assert.Equal(0.9f, Play.Get<Slider>("Ui/StatusBar/Lifebar/HPSlider").value, 4);

        Play.MoveTo(0);
        // Each money change shows a signed ChangeNumber that is empty again after 100 frames.
        // Adding 5 and then taking 3 leaves 2.
        p.money += 5;
        Assert.Contains("ChangeNumber: +5", Play.Run("frames 1\nlook"));
        Assert.Contains("ChangeNumber: \n", Play.Run("frames 100\nlook"));
        p.money -= 3;
        string loss = Play.Run("frames 1\nlook");
        Assert.Contains("Text Ui/StatusBar/Money/Number: 2\n", loss);
        Assert.Contains("ChangeNumber: -3\n", loss);

        // 30 experience reaches grade 2, which raises max HP from 10 to 12 while HP stays at 9.
        p.experience = 30;
        string up = Play.Run("frames 1\nlook");
        Assert.Contains("Text Ui/StatusBar/Grade: 等级2", up);
        Assert.Contains("HPText: 9/12", up);
        Assert.Contains("BulletCount: 子弹数；", up);

        // After 2300 more frames HP is still 9. 150 frames later it has regenerated to 10.
        Play.Run("frames 2300");
        Assert.Equal(9, p.HP);
        Play.Run("frames 150");
        Assert.Equal(10, p.HP);
    }

    [Fact]
    public void DamageCountsEachEnemyThenWaitsOutTheInvulnerabilityAndLevelsOncePerFrame()
    {
        Play.Level();
        PlayerController p = Play.Player;
        // Both enemies hit in the first frame, taking HP from 10 to 8. Nothing more lands for the
        // next 19 frames, and by the 23rd frame HP is 6.
        HoldEnemiesAtThePlayer(115, "AngryPig", "Rock");
        Play.Run("frames 1");
        Assert.Equal(8, p.HP);
        Play.Run("frames 19");
        Assert.Equal(8, p.HP);
        Play.Run("frames 3");
        Assert.Equal(6, p.HP);

        // The player levels once per frame. 69 experience at grade 1 gives grade 2 with 39 left,
        // then grade 3 with 0 left and max HP 14. A huge amount stops at grade 21, where max HP is
        // 50, that is 10 plus 2 per grade.
        p.experience = 30 + 39;
        Play.Run("frames 1");
        Assert.Equal((2, 39), (p.grade, p.experience));
        Play.Run("frames 1");
        Assert.Equal((3, 0, 14f), (p.grade, p.experience, p.maxHp));
        p.experience = 100000;
        Play.Run("frames 30");
        Assert.Equal((21, 50f), (p.grade, p.maxHp));
    }

    [Fact]
    public void DeathShowsTheDieViewAndReviveLoadsTheSave()
    {
        Play.Level();
        PlayerController p = Play.Player;
        Play.MoveTo(18);
        // The test saves at the chair at x 18 and only then swaps guns with q, so the revive must
        // bring back the saved order: pistol drawn, rifle spare.
        Play.Run("press Interaction\nframes 1\npress Fire1\nframes 1\npress q\nframes 1");
        Play.MoveTo(50);

        // Damage above HP leaves HP at 0, removes the arm and blocks movement.
        p.Hurt(p.HP + 5);
        string dead = Play.Run("frames 1\nlook");
        Assert.Equal(0, p.HP);
        Assert.Contains("Text Ui/DieView/Revive/Text: Revive", dead);
        Assert.DoesNotContain("Player/Arm", dead);
        Play.Run("axis Horizontal 1\nframes 10\naxis Horizontal 0");
        Assert.Equal(50, Host.Find("Player").transform.position.x, 0);

        // Revive loads the save: full HP, back at x 18, the die view gone. After 60 frames the
        // player can move again.
        string revived = Play.Run("click Ui/DieView/Revive\nframes 1\nlook");
        Assert.Contains("Text Ui/Loading/Text", revived);
        Assert.Contains("HPText: 10/10", revived);
        Assert.DoesNotContain("DieView", revived);
        Assert.Equal(18, Host.Find("Player").transform.position.x, 1);
        Assert.Contains("RawImage Ui/StatusBar/NowGun/Image: Pixel-Pistol\nRawImage Ui/StatusBar/PrepareGun/Image: Pixel-Rifle\n", revived);
        Play.Run("frames 60\naxis Horizontal 1\nframes 10");
        Assert.Equal(20, Host.Find("Player").transform.position.x, 1);
    }

    /// <summary>Spawns the zones' enemies near x and holds them still at the player's feet.</summary>
    static void HoldEnemiesAtThePlayer(float x, params string[] names)
    {
        Play.MoveTo(x);
        foreach (string name in names)
        {
            Enemie enemy = Play.Get<Enemie>($"EnemiesPool/{name}(Clone)/{name}");
            // Disabling the Enemie script keeps the enemy still at the spot where it is placed.
            enemy.enabled = false;
            enemy.transform.position = new Vector3(x, 0.6f, 0);
        }
    }
}
