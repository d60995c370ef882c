using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void NewGameGoesThroughTheCutsceneIntoTheLevel()
    {
        Play.Start(0);
        string cutscene = Play.Run("click Menu/Panel/Play\nframes 50\nlook");
        Assert.Contains("Text Cutscenes/Panel/Text: 48%", cutscene);
        string level = Play.Run("frames 250\nlook");
        Assert.Contains("Text Ui/StatusBar/Grade: 等级1", level);
        Assert.Contains("Text Ui/StatusBar/Lifebar/HPText: 10/10", level);
        Assert.Contains("Text Ui/StatusBar/BulletCount: 子弹数；9", level);
    }
}
