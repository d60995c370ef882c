/*
 * Checks the ordinary enemies, their spawn zones and the enemy pool, grid pathfinding and enemy
 * bullets, each from a fresh level driven by host commands and the enemies' own methods. Enemy
 * finds a pooled enemy by the path of its clone. Keep places the player again every 48 frames, so
 * a moving enemy stays at the same offset. Clip events such as Spine, Split and UnActive are sent
 * by name with the host's event command.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class EnemyTests
{
    static T Enemy<T>(string name) where T : Enemie => Play.Get<T>($"EnemiesPool/{name}(Clone)/{name}");

    /// <summary>Keeps the player dx from the enemy for the given seconds, out of its reach.</summary>
    static void Keep(Enemie enemy, float dx, int seconds)
    {
        for (int i = 0; i < seconds; i++)
        {
            Play.MoveTo(enemy.transform.position.x + dx);
            Play.Run("frames 48");
        }
    }

    [Fact]
    public void ZoneSpawnsNearThePlayerAndRearmsAtOnceWhenItsEnemyDespawnsAlive()
    {
        Play.Level();
        Play.MoveTo(88);
        Play.Run("frames 20");
        AngryPig pig = Enemy<AngryPig>("AngryPig");
        // At 88 the player is within PigZone's reach: in 20 frames a single pig appears at 97 to
        // 100, and the zone's collider is switched off.
        Assert.InRange(pig.transform.position.x, 97, 100);
        Assert.False(Play.Get<BoxCollider2D>("PigZone").enabled);
        Assert.Single(Play.Live<AngryPig>("EnemiesPool", "AngryPig"));

        // Hurt 3 leaves the pig alive. Moving to 290 despawns it at once, drops no coins since it
        // did not die, and turns the zone on again; back at 88, the same pooled pig returns at its
        // full 5 HP.
        pig.Hurt(3);
        Play.MoveTo(290);
        Assert.False(pig.gameObject.activeInHierarchy);
        Assert.True(Play.Get<BoxCollider2D>("PigZone").enabled);
        Assert.Empty(Play.Live<Money>("MoneyPool", "Coin(Clone)"));

        Play.MoveTo(88);
        Play.Run("frames 5");
        Assert.True(pig.gameObject.activeInHierarchy);
        Assert.Equal(5, pig.HP);
    }

    [Fact]
    public void ArenaDoorsCloseOnThePlayerInsideAndOpenOnTheKillThenTheZoneRearmsAfter180Seconds()
    {
        Play.Level();
        // At 246 the rhino is not yet active and the doors are open; at 255 both have changed.
        Play.MoveTo(246);
        Enemie rino = Enemy<Rino>("Rino");
        GameObject doorLeft = Host.Find("RinoZone/DoorLeft"), doorRight = Host.Find("RinoZone/DoorRight");
        Assert.False(rino.GetNowActive());
        Assert.False(doorLeft.activeSelf || doorRight.activeSelf);
        rino.Hurt(5);
        Assert.Equal(250, rino.HP);

        Play.MoveTo(255);
        Assert.True(rino.GetNowActive());
        Assert.True(doorLeft.activeSelf && doorRight.activeSelf);

        rino.Hurt(1000);
        Assert.Equal(0, rino.HP);
        Play.Run("frames 2\nevent EnemiesPool/Rino(Clone)/Rino UnActive\nframes 2");
        Assert.False(doorLeft.activeSelf || doorRight.activeSelf);
        Assert.True(Host.Find("RinoZone/TreasureBox").activeSelf);
        Play.MoveTo(290);
        // 8900 frames away from the arena do not rearm RinoZone and 150 more do; the two counts
        // bracket the 180 seconds in the test's name.
        Play.Run("frames 8900");
        Assert.False(Play.Get<BoxCollider2D>("RinoZone").enabled);
        Play.Run("frames 150");
        Assert.True(Play.Get<BoxCollider2D>("RinoZone").enabled);
    }

    [Fact]
    public void GroundPathRunsAlongTheGroundToUnderThePlayerAndShowMapShowsTheArea()
    {
        Play.Level();
        FindWay way = new GameObject("Walker").AddComponent<FindWay>();
        way.transform.position = new Vector3(100, 0.1f, 0);
        Play.Run("frames 1");
        // The first target toward a point above and to the left is (99, 0), the ground cell next
        // to the walker at x 100.
        way.SetGroundPaths(way.transform.position, new Vector3(90, 5, 0));
        Node first = way.GetNextTarget(null, Vector3.zero);
        Assert.Equal((99, 0), (first.gridX, first.gridY));
        way.transform.position = new Vector3(95.3f, 0.1f, 0);
        Assert.Equal(95, way.GetNextTarget(first, Vector3.zero).gridX);
        // From 95.3 to 90 the path leaves out the walker's own cell 95 and ends on the goal cell
        // 90, all on row 0.
        List<Node> path = way.FindGroundPath(way.transform.position, new Vector3(90, 0, 0));
        Assert.Equal(new[] { 94, 93, 92, 91, 90 }, path.Select(n => n.gridX));
        Assert.All(path, n => Assert.Equal(0, n.gridY));
        way.FindGroundPath(new Vector3(100, 0, 0), new Vector3(31, 0, 0));
        Assert.Equal(40, way.FindGroundPath(new Vector3(31, 0, 0), new Vector3(40, 0, 0)).Last().gridX);

        Assert.Contains("Image GriddingMap/StartPoint: (464.00, 40.00)", Play.Run("event GriddingMap ShowMap\nlook"));
    }

    [Fact]
    public void GroundPathsHopTwoRowsAndJumpOneCellGapsButNotTallerWallsFlyPathsGoOverAndTheCostCapGivesNull()
    {
        Play.Level();
        Tilemap tiles = Play.Get<Tilemap>("Grid");
        // Column 60 gets a wall three cells high and column 50 one two cells high, and clearing
        // column 70 at rows -1 and -2 opens a one-cell gap in the ground; GetMap is called so the
        // grid takes in the changed tiles.
        for (int y = 0; y < 3; y++) tiles.SetTile(new Vector3Int(60, y, 0), new TileBase());
        for (int y = 0; y < 2; y++) tiles.SetTile(new Vector3Int(50, y, 0), new TileBase());
        tiles.SetTile(new Vector3Int(70, -1, 0), null);
        tiles.SetTile(new Vector3Int(70, -2, 0), null);
        GriddingMap.instance.GetMap();
        FindWay way = new GameObject("Walker").AddComponent<FindWay>();
        Play.Run("frames 1");

        // Two rows can be climbed: the path from 45 to 55 crosses on top of the wall at (50, 2).
        Assert.Contains(way.FindGroundPath(new Vector3(45, 0, 0), new Vector3(55, 0, 0)), n => (n.gridX, n.gridY) == (50, 2));
        List<Node> gap = way.FindGroundPath(new Vector3(65, 0, 0), new Vector3(75, 0, 0));
        Assert.DoesNotContain(gap, n => n.gridX == 70 || n.gridY != 0);
        // Three rows cannot, so 55 to 65 gives null, while the fly path passes over the wall at
        // (60, 3) without touching a wall cell.
        Assert.Null(way.FindGroundPath(new Vector3(55, 0, 0), new Vector3(65, 0, 0)));
        List<Node> fly = way.FindFlyPath(new Vector3(55, 1, 0), new Vector3(65, 1, 0));
        Assert.Contains(fly, n => n.gridX == 60 && n.gridY == 3);
        Assert.DoesNotContain(fly, n => n.isWall);
        // 80 columns apart, both searches give null, which the test's name puts down to the cost
        // cap.
        Assert.Null(way.FindGroundPath(new Vector3(100, 0, 0), new Vector3(20, 0, 0)));
        Assert.Null(way.FindFlyPath(new Vector3(100, 0, 0), new Vector3(20, 0, 0)));
    }

    [Fact]
    public void PigChasesOverABlockAndChargesOnlyAfterBeingHit()
    {
        Play.Level();
        // The block needs a collider, tagged Ground on layer 7, and also a tile at (95, 0) with
        // GetMap called again, so that both the bodies and the grid see it.
        GameObject block = new GameObject("Block") { tag = "Ground", layer = 7 };
        block.transform.position = new Vector3(95.5f, 0.5f, 0);
        block.AddComponent<BoxCollider2D>();
        Play.Get<Tilemap>("Grid").SetTile(new Vector3Int(95, 0, 0), new TileBase());
        GriddingMap.instance.GetMap();
        Play.MoveTo(89);
        AngryPig pig = Enemy<AngryPig>("AngryPig");
        Animator animator = pig.GetComponent<Animator>();
        Play.Run("frames 500");
        // After 500 frames the pig must be at 85 to 93, past the block from where it appears, but
        // without Attack until it is hurt.
        Assert.InRange(pig.transform.position.x, 85, 93);
        Assert.False(animator.GetBool("Attack"));
        pig.Hurt(1);
        Play.Run("frames 100");
        Assert.True(animator.GetBool("IsRun") && animator.GetBool("Attack"));
    }

    [Fact]
    public void RockSplitsIntoTwoSmallRocksOnItsSplitEvent()
    {
        Play.Level();
        Play.MoveTo(122);
        Rock rock = Enemy<Rock>("Rock");
        // With followRange 5, a player 22 units away at 100 leaves the rock within 124 to 126.
        rock.followRange = 5;
        Play.MoveTo(100);
        Play.Run("frames 400");
        Assert.InRange(rock.transform.position.x, 124, 126);
        // Hurt(0) must not set isHurt, while 7 takes the rock's HP to 0.
        rock.Hurt(0);
        Assert.False(rock.isHurt);
        rock.Hurt(7);
        Assert.Equal(0, rock.HP);
        Play.Run("frames 2\nevent EnemiesPool/Rock(Clone)/Rock Split\nframes 12");
        Assert.True(rock.GetComponent<Animator>().GetBool("Death"));
        Assert.Equal(2, Play.Live<Rock>("EnemiesPool", "SmallRock").Length);
    }

    [Fact]
    public void TurtleShellTakesHitsFirstTheTurtleStandsToFireFromEachMuzzleInTurnAndHidesAgainAfter15Seconds()
    {
        Play.Level();
        Play.MoveTo(150);
        Turtle turtle = Enemy<Turtle>("Turtle");
        TurtleShell shell = turtle.GetComponentInChildren<TurtleShell>();
        Collider2D body = turtle.GetComponent<CapsuleCollider2D>(), shellBox = shell.GetComponent<CapsuleCollider2D>();
        // Shell and body each have a capsule collider, and the asserts expect just one of them
        // enabled: the shell's while hidden, the body's while standing.
        Assert.True(shellBox.enabled && !body.enabled);
        // Eleven 48-frame rounds at 6 to the left bring the turtle out to fire.
        Keep(turtle, -6, 11);
        Animator animator = turtle.GetComponent<Animator>();
        Assert.True(animator.GetBool("IsFire") && body.enabled && !shellBox.enabled);

        // Two Spine events fire from two muzzles, so the two spines differ in x at one decimal.
        Play.Run("event EnemiesPool/Turtle(Clone)/Turtle Spine\nevent EnemiesPool/Turtle(Clone)/Turtle Spine\nframes 1");
        EnemiesBullet[] spines = Play.Live<EnemiesBullet>("EnemiesBulletManager", "EnemyBullet2(Clone)");
        Assert.Equal(2, spines.Length);
        Assert.NotEqual(spines[0].transform.position.x, spines[1].transform.position.x, 1);
        // Sixteen more rounds pull the spikes in, and the turtle hides in its shell again.
        Keep(turtle, -6, 16);
        Assert.True(animator.GetBool("SpikesIn") && shellBox.enabled && !body.enabled);

        // A hit on the shell makes the turtle stand at once; with followRange 0 and Idle_2 played,
        // it hides again.
        shell.Hurt(3);
        Play.Run("frames 1");
        Assert.True(body.enabled && !shellBox.enabled);
        turtle.followRange = 0;
        Play.Run("play EnemiesPool/Turtle(Clone)/Turtle Idle_2\nframes 2");
        Assert.True(shellBox.enabled && !body.enabled);
    }

    [Fact]
    public void BeeFliesInAndShootsAtThePlayer()
    {
        Play.Level();
        Play.MoveTo(178);
        Bee bee = Enemy<Bee>("Bee");
        Play.Run("frames 50");
        Assert.InRange(bee.transform.position.x, 185, 189.5f);
        Keep(bee, -5, 6);
        Assert.True(bee.GetComponent<Animator>().GetBool("Attack"));
        Play.Run("event EnemiesPool/Bee(Clone)/Bee Spine\nframes 1");
        Assert.True(Play.Live<EnemiesBullet>("EnemiesBulletManager", "EnemyBullet0(Clone)").Single().GetComponent<Rigidbody2D>().velocity.x < 0);
    }

    [Fact]
    public void GhostShootsFromRangeCloaksAfter15SecondsAndReappearsOnceTransparent()
    {
        Play.Level();
        Play.MoveTo(212);
        Ghost ghost = Enemy<Ghost>("Ghost");
        Animator animator = ghost.GetComponent<Animator>();
        // Nine to the left is in range to shoot, and GhostFire gives one EnemyBullet1.
        Keep(ghost, -9, 6);
        Assert.True(animator.GetBool("Attack"));
        Play.Run("event EnemiesPool/Ghost(Clone)/Ghost GhostFire\nframes 1");
        Assert.Single(Play.Live<EnemiesBullet>("EnemiesBulletManager", "EnemyBullet1(Clone)"));
        // Ten more rounds, sixteen in all, pass the 15 seconds in the test's name, and the ghost
        // starts to disappear.
        Keep(ghost, -7, 10);
        Assert.True(animator.GetBool("Disappear"));

        // After DisIdle and the sprite change, six rounds are too few for it to reappear, and two
        // more are enough.
        Play.Run("play EnemiesPool/Ghost(Clone)/Ghost DisIdle\nevent EnemiesPool/Ghost(Clone)/Ghost ChangeSpriteRenderer");
        Keep(ghost, -7, 6);
        Assert.False(animator.GetBool("Appear"));
        Keep(ghost, -7, 2);
        Assert.True(animator.GetBool("Appear") && !animator.GetBool("DisIdle"));
    }

    [Fact]
    public void EnemyBulletsHurtThePlayerVanishOnGroundAndOffScreenAndFanFromAPoolThatGrows()
    {
        Play.Level();
        Play.MoveTo(0);
        Transform muzzle = new GameObject("Muzzle").transform;
        EnemiesBulletManager manager = EnemiesBulletManager.instance;
        // Prefab 3 gives EnemyBullet3, going by the asserts below. The single shots go left at the
        // player from (5, 1), down into the ground, and right; after 30 frames HP is 8 and only
        // the rightward bullet, at speed 10, is left, and 120 more frames take it off screen.
        manager.ChangeBulletPrefabs(3);
        foreach (var (x, y, dx, dy) in new[] { (5f, 1f, -1f, 0f), (8f, 3f, 0f, -1f), (8f, 3f, 1f, 0f) })
        {
            muzzle.position = new Vector3(x, y, 0);
            manager.FireMultipleBullets(muzzle, new Vector3(dx, dy, 0), 0, 1, 10, 2);
        }
        Play.Run("frames 30");
        Assert.Equal(8, Play.Player.HP);
        Assert.Equal(10, Play.Live<EnemiesBullet>("EnemiesBulletManager", "EnemyBullet3(Clone)").Single().GetComponent<Rigidbody2D>().velocity.x);
        Play.Run("frames 120");
        Assert.Empty(Play.Live<EnemiesBullet>("EnemiesBulletManager", "EnemyBullet3(Clone)"));

        // Seven bullets from one call must each get a different vertical speed.
        manager.FireMultipleBullets(muzzle, Vector3.left, 0.2f, 7, 10, 2);
        EnemiesBullet[] fan = Play.Live<EnemiesBullet>("EnemiesBulletManager", "EnemyBullet3(Clone)");
        Assert.Equal(7, fan.Select(b => b.GetComponent<Rigidbody2D>().velocity.y).Distinct().Count());
    }

    [Fact]
    public void KilledEnemyDropsCoinsOnItsUnActiveEventAndComesBackFromTheGrowingPoolAtFullHp()
    {
        Play.Level();
        Play.MoveTo(88);
        AngryPig pig = Enemy<AngryPig>("AngryPig");
        // Five damage kills the pig, but its coins drop only on the UnActive event, not at death.
        pig.Hurt(5);
        Play.Run("frames 2");
        Assert.True(pig.GetComponent<Animator>().GetBool("Death"));
        Assert.Empty(Play.Live<Money>("MoneyPool", "Coin(Clone)"));
        Play.Run("event EnemiesPool/AngryPig(Clone)/AngryPig UnActive\nframes 1");
        Assert.False(pig.gameObject.activeInHierarchy);
        Assert.NotEmpty(Play.Live<Money>("MoneyPool", "Coin(Clone)"));

        EnemiesPool pool = EnemiesPool.instance;
        // Enemy index 0 gives AngryPig here, and three are made at PigZone; the dead pig must be
        // one of them, back at 5 HP.
        pool.SetNowEnemie(0);
        pool.StartCoroutine(pool.CreateEnemies(Host.Find("PigZone").transform, 3));
        Play.Run("frames 40");
        Assert.Equal(3, Play.Live<AngryPig>("EnemiesPool", "AngryPig").Length);
        Assert.True(pig.gameObject.activeInHierarchy);
        Assert.Equal(5, pig.HP);
    }
}
