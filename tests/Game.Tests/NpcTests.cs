/*
 * Tests of NPC dialogue and story progress in the level. Talking opens a dialogue box that pauses
 * time, and paging with space or Fire1 moves through the lines. Closing the box after the last
 * line advances the NPC's text count. The tests also cover the blacksmith's shop and relocation,
 * the count stopping at the last text, and a village-head text that is held back until Village is
 * active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NpcTests
{
    /// <summary>Opens the NPC's dialogue with Interaction and pages through its two lines, closing the box.</summary>
    static void Talk() => Play.Run("press Interaction\nframes 1\npress Fire1\nframes 1\npress space\nframes 1\npress Fire1\nframes 2");

    /// <summary>
    /// Lines read as the NPC's name, a newline and the indented line text.
    /// </summary>
    static string Dialogue => Play.Get<Text>("Ui/Dialogue/Text").text;

    [Fact]
    public void DialogueShowsEachLinePausedAndTheClickAfterTheLastClosesItAndAdvances()
    {
        Play.Level();
        // Village is activated first so that the village head's gated text is reached. Without it
        // the count stays at 0, as the last test shows.
        Host.Find("Village").SetActive(true);
        Play.MoveTo(34);
        Assert.True(Host.Find("VillageHead/Hint").activeSelf);

        // Opening the dialogue pauses time, disables the player and hides the NPC's hint.
        Play.Run("press Interaction\nframes 1");
        Assert.Equal("VillageHead:\n  VillageHead text 0 line 1", Dialogue);
        Assert.False(Host.Find("VillageHead/Hint").activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Play.Player.enabled);
        Play.Run("press space\nframes 1");
        Assert.Equal("VillageHead:\n  VillageHead text 0 line 2", Dialogue);
        Assert.True(Host.Find("Ui/Dialogue").activeSelf);

        // Two frames after Fire1 on the last line, the box is closed, time runs again and the text
        // count has moved from 0 to 1.
        Play.Run("press Fire1\nframes 2");
        Assert.False(Host.Find("Ui/Dialogue").activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Play.Player.enabled);
        Assert.Equal(1, Play.Get<VillageHead>("VillageHead").GetTextCount());
        Assert.True(Host.Find("VillageHead/Hint").activeSelf);

        Play.Run("press Interaction\nframes 1");
        Assert.Equal("VillageHead:\n  VillageHead text 1 line 1", Dialogue);
        Play.Run("press Fire1\nframes 1\npress Fire1\nframes 1");
        // At x 50 the player is away from the NPC, so its hint is hidden.
        Play.MoveTo(50);
        Assert.False(Host.Find("VillageHead/Hint").activeSelf);
    }

    [Fact]
    public void BlacksmithOpensTheShopThenOnItsSecondToLastTextMovesThePlayerAndDisappears()
    {
        Play.Level();
        Play.MoveTo(26);
        // The first talk ends by opening the gun shop, where the pistol's upgrade costs 100.
        Talk();
        Assert.True(Host.Find("Ui/GunGrade").activeSelf);
        Assert.Contains("Text Ui/GunGrade/Scroll View/Viewport/Content/Pixel-Pistol/Money: 100", Play.Run("look"));
        Play.Run("click Ui/GunGrade/Close\nframes 2");

        Talk();
        Assert.Equal(2, Play.Get<Blacksmith>("Blacksmith").GetTextCount());
        Assert.False(Host.Find("Village").activeSelf);
        // The third talk, made at text count 2, hides the blacksmith, turns Village on and puts
        // the player 5 left of it and above y 4. GetNpc then gives the blacksmith's 3 and the
        // village head's 0.
        Talk();
        Assert.False(Host.Find("Blacksmith").activeSelf);
        Assert.True(Host.Find("Village").activeSelf);
        Vector3 village = Host.Find("Village").transform.position;
        Assert.Equal(village.x - 5, Host.Find("Player").transform.position.x, 0.1f);
        Assert.True(Host.Find("Player").transform.position.y > 4);
        Assert.Equal(new List<int> { 3, 0 }, Play.Get<NpcManege>("NpcManege").GetNpc());
    }

    [Fact]
    public void StoryCountStopsAtTheLastTextAndABlacksmithLoadedThereHidesAtOnce()
    {
        Play.Start(2);
        // SetNpc sets the counts as a save would. Within one frame the blacksmith at count 3 is
        // hidden and Village is active.
        Play.Get<NpcManege>("NpcManege").SetNpc(new List<int> { 3, 2 });
        Play.Run("frames 1");
        Assert.False(Host.Find("Blacksmith").activeSelf);
        Assert.True(Host.Find("Village").activeSelf);

        Play.MoveTo(34);
        Talk();
        Talk();
        // Two more talks leave the count at 2, the last text, which is shown again on the next
        // talk.
        Assert.Equal(2, Play.Get<VillageHead>("VillageHead").GetTextCount());
        Play.Run("press Interaction\nframes 1");
        Assert.Equal("VillageHead:\n  VillageHead text 2 line 1", Dialogue);
    }

    [Fact]
    public void VillageHeadWaitsForEveryVillageBeforeAGatedText()
    {
        Play.Level();
        Play.MoveTo(34);
        Talk();
        Talk();
        // With Village inactive, two talks leave the count at 0 and VillageHeadEvent off. Once
        // Village is active, the same two talks reach count 2.
        Assert.Equal(0, Play.Get<VillageHead>("VillageHead").GetTextCount());
        Assert.False(Host.Find("VillageHeadEvent").activeSelf);

        Host.Find("Village").SetActive(true);
        Talk();
        Talk();
        Assert.True(Host.Find("VillageHeadEvent").activeSelf);
        Assert.Equal(2, Play.Get<VillageHead>("VillageHead").GetTextCount());
    }
}
