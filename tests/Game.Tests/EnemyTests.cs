using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    static T Enemy<T>(string name) where T : Enemie => Play.Get<T>($"EnemiesPool/{name}(Clone)/{name}");

    static T[] Live<T>(string holder, string name) where T : Component =>
        Host.Find(holder).GetComponentsInChildren<T>().Where(c => c.gameObject.activeInHierarchy && c.name == name).ToArray();

    [Fact]
    public void ZoneSpawnsNearThePlayerAndRearmsAtOnceWhenItsEnemyDespawnsAlive()
    {
        Play.Level();
        Play.MoveTo(88);
        Play.Run("frames 20");
        AngryPig pig = Enemy<AngryPig>("AngryPig");
        Assert.InRange(pig.transform.position.x, 97, 100);
        Assert.False(Play.Get<BoxCollider2D>("PigZone").enabled);
        Assert.Single(Live<AngryPig>("EnemiesPool", "AngryPig"));

        pig.Hurt(3);
        Play.MoveTo(290);
        Assert.False(pig.gameObject.activeInHierarchy);
        Assert.True(Play.Get<BoxCollider2D>("PigZone").enabled);
        Assert.Empty(Live<Money>("MoneyPool", "Coin(Clone)"));

        Play.MoveTo(88);
        Play.Run("frames 5");
        Assert.True(pig.gameObject.activeInHierarchy);
        Assert.Equal(5, pig.HP);
    }

    [Fact]
    public void ArenaDoorsCloseOnThePlayerInsideAndOpenOnTheKillThenTheZoneRearmsAfter180Seconds()
    {
        Play.Level();
        Play.MoveTo(246);
        Enemie rino = Enemy<Rino>("Rino");
        GameObject doorLeft = Host.Find("RinoZone/DoorLeft"), doorRight = Host.Find("RinoZone/DoorRight");
        Assert.False(rino.GetNowActive());
        Assert.False(doorLeft.activeSelf || doorRight.activeSelf);
        rino.Hurt(5);
        Assert.Equal(100, rino.HP);

        Play.MoveTo(255);
        Assert.True(rino.GetNowActive());
        Assert.True(doorLeft.activeSelf && doorRight.activeSelf);

        rino.Hurt(1000);
        Assert.Equal(0, rino.HP);
        Play.Run("frames 2\nevent EnemiesPool/Rino(Clone)/Rino UnActive\nframes 2");
        Assert.False(doorLeft.activeSelf || doorRight.activeSelf);
        Assert.True(Host.Find("RinoZone/TreasureBox").activeSelf);
        Assert.NotEmpty(Live<Money>("MoneyPool", "Coin(Clone)"));
        Play.MoveTo(290);
        Play.Run("frames 8900");
        Assert.False(Play.Get<BoxCollider2D>("RinoZone").enabled);
        Play.Run("frames 150");
        Assert.True(Play.Get<BoxCollider2D>("RinoZone").enabled);
    }
}
