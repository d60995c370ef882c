/*
 * End-to-end checks of the main menu and pause menu. Each test starts the host fresh through Play
 * and drives it with scripted clicks, key presses and frame steps. The assertions read the printed
 * look output, component state, Time.timeScale and the save file's write time, so each test
 * depends on the frame counts in its scripts.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void NewGameGoesThroughTheCutsceneIntoTheLevel()
    {
        Play.Start(0);
        // After 50 frames the cutscene text is at 48%. Another 250 frames reach the level, whose
        // HUD starts at grade 1, 10/10 HP and nine bullets.
        string cutscene = Play.Run("click Menu/Panel/Play\nframes 50\nlook");
        Assert.Contains("Text Cutscenes/Panel/Text: 48%", cutscene);
        string level = Play.Run("frames 250\nlook");
        Assert.Contains("Text Ui/StatusBar/Grade: 等级1", level);
        Assert.Contains("Text Ui/StatusBar/Lifebar/HPText: 10/10", level);
        Assert.Contains("Text Ui/StatusBar/BulletCount: 子弹数；9", level);
    }

    [Fact]
    public void ContinueLoadsTheCheckpointSaveAndSavesAgain()
    {
        Play.Level();
        Play.MoveTo(18);
        // Interaction at x 18 saves at the checkpoint before the test leaves for the menu, so the
        // write time taken next comes from that save.
        Play.Run("press Interaction\nframes 1\nclick Ui/PauseMenu/Pause\nclick Ui/PauseMenu/Panel/MainMenu\nframes 1");
        string save = Application.dataPath + "/saveGame.txt";
        System.DateTime written = File.GetLastWriteTimeUtc(save);

        Play.Run("click Menu/Panel/Continue\nframes 200");
        Assert.Equal(18, Play.Player.transform.position.x, 1);
        Assert.False(Menu.isContinue);
        // Continue puts the player back at 18, clears Menu.isContinue once loading ends and saves
        // again, which the later write time shows.
        Assert.True(File.GetLastWriteTimeUtc(save) > written);
    }

    [Fact]
    public void ContinueWithoutASaveShowsTheHintThatFire1ClosesAfterTwoSeconds()
    {
        Play.Start(0);
        Assert.Contains("Text Menu/FailLoadHint/Text: No save", Play.Run("click Menu/Panel/Continue\nframes 1\npress Fire1\nframes 1\nlook"));
        // After 100 frames, the two seconds of the test's name, Fire1 closes the hint. Two frames
        // in, Fire1 is ignored and the hint stays.
        Assert.DoesNotContain("FailLoadHint", Play.Run("frames 100\npress Fire1\nframes 1\nlook"));
        Assert.Contains("FailLoadHint", Play.Run("click Menu/Panel/Continue\nframes 2\npress Fire1\nframes 1\nlook"));
    }

    [Fact]
    public void QuitEndsTheHost()
    {
        Play.Start(0);
        Assert.Equal("", Play.Run("click Menu/Panel/Quit\nframes 1\nlook"));
    }

    [Fact]
    public void PauseFreezesThePlayerAndTheMainMenuStartsANewGameThatPlays()
    {
        Play.Level();
        Play.Run("frames 200\nclick Ui/PauseMenu/Pause\naxis Horizontal 1\nhold Fire1\nframes 20");
        // Input given while paused does nothing: with timeScale at 0 the player stays at x 0 and
        // the magazine keeps its nine rounds.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, Play.Player.transform.position.x, 1);
        Assert.Equal(9, Play.Get<Aim>("Player/Arm").bulletCount);
        Assert.Contains("ButtonSet/Close", Play.Run("click Ui/PauseMenu/Panel/Settings\nlook"));
        Assert.Contains("Panel/Resume", Play.Run("click Ui/PauseMenu/ButtonSet/Close\nlook"));
        Play.Run("click Ui/PauseMenu/Panel/Resume\nframes 20");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Play.Player.transform.position.x > 3);

        // Starting a new game from the menu while still paused leaves timeScale at 1, keeps one
        // PausedPlayer instance and lets the player move again.
        Play.Run("click Ui/PauseMenu/Pause\nclick Ui/PauseMenu/Panel/MainMenu\nframes 1\nrelease Fire1\naxis Horizontal 0\nclick Menu/Panel/Play\nframes 200");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(PausedPlayer.intance, Play.Get<PausedPlayer>("PausedPlayer"));
        Play.Run("axis Horizontal 1\nframes 20");
        Assert.True(Play.Player.transform.position.x > 3);
    }
}
