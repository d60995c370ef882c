/*
 * Fights each boss in its arena and judges its attacks by the damage the player takes and the
 * animator bools the boss sets. The host's play command stands in for the animator's transitions,
 * so a test plays the state a bool asks for before going on, and it sends clip events by name with
 * event. Until and Drop step one frame at a time and stop at the first change, so Drop measures a
 * single hit.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BossTests
{
    const string Rhino = "EnemiesPool/Rino(Clone)/Rino", RockBoss = "EnemiesPool/RockBoss(Clone)/RockBoss", BeeBoss = "EnemiesPool/BeeBoss(Clone)/BeeBoss";

    /// <summary>Puts a sturdy player at x, lets the zone spawn its boss and close the doors, then stills the player's own contact damage.</summary>
    static Animator Arena(float x, string boss)
    {
        Play.Level();
        Play.Player.maxHp = Play.Player.HP = 1000;
        Play.MoveTo(x);
        Play.Player.enabled = false;
        return Play.Get<Animator>(boss);
    }

    /// <summary>Runs frames until the condition holds (at most the given number); false if it never did.</summary>
    static bool Until(Func<bool> done, int frames = 1000)
    {
        for (int i = 0; i < frames; i++)
        {
            // Checked before each frame, so a condition already true costs no frames, and checked
            // once more after the last frame.
            if (done()) return true;
            Play.Run("frames 1");
        }
        return done();
    }

    /// <summary>Runs frames until the player's HP falls and gives the fall (0 if it did not within the frames).</summary>
    static float Drop(int frames = 100)
    {
        float before = Play.Player.HP;
        Until(() => Play.Player.HP != before, frames);
        // One hit's damage, or the sum of all hits that land in the same frame.
        return before - Play.Player.HP;
    }

    static Vector3 At(string path) => Host.Find(path).transform.position;

    [Fact]
    public void RhinoRunsAtThePlayerStrikesJumpsAndLands()
    {
        Animator rhino = Arena(257, Rhino);
        Assert.True(Host.Find("RinoZone/DoorLeft").activeSelf && Host.Find("RinoZone/DoorRight").activeSelf);
        Assert.True(rhino.GetBool("IsRun"));

        Play.Run($"play {Rhino} Run\nframes 10");
        // Ten frames of Run bring the rhino left of 259.5, toward the player at 257, and its
        // contact does 2.
        Assert.True(At(Rhino).x < 259.5f);
        Assert.Equal(2, Drop());
        Assert.True(Until(() => rhino.GetBool("IsStrike"), 300));
        Play.Run($"play {Rhino} Strike");
        // A strike does 3 within five frames and nothing in the next twenty, so it lands once.
        Assert.Equal(3, Drop(5));
        Assert.Equal(0, Drop(20));

        Play.Run($"play {Rhino} Idle");
        // behind takes the sign of localScale.x: with the rhino at 250 and a positive scale, the
        // player goes to 253 to prompt the jump, then to 244, where the rhino must land within 0.5
        // after rising above y = 5.
        float x = At(Rhino).x, behind = Host.Find(Rhino).transform.localScale.x > 0 ? 3 : -3;
        Play.MoveTo(x + behind);
        Assert.True(Until(() => rhino.GetBool("IsPrepareJump"), 600));
        Play.MoveTo(x - 2 * behind);
        Play.Run($"event {Rhino} Jump\nplay {Rhino} Jump");
        Assert.True(Until(() => rhino.GetBool("IsLand"), 200));
        Assert.True(At(Rhino).y > 5);
        Assert.Equal(x - 2 * behind, At(Rhino).x, 0.5f);
        Play.Run($"play {Rhino} Land");
        Assert.Equal(4, Drop(50));
    }

    [Fact]
    public void RhinoSprintingIntoAWallIsStunnedForFiveSeconds()
    {
        Animator rhino = Arena(253, Rhino);
        Assert.True(Until(() => rhino.GetBool("IsSprint"), 800));
        Play.Run($"play {Rhino} Sprint\nframes 5");
        Assert.False(rhino.GetBool("IsDown"));
        Assert.True(Until(() => rhino.GetBool("IsDown") && rhino.GetBool("IsHitWall"), 100));
        // The sprint from a player at 253 ends against the wall left of x = 250.
        Assert.True(At(Rhino).x < 250);

        Play.Run($"play {Rhino} Run");
        float stunned = At(Rhino).x;
        Play.MoveTo(stunned + 1);
        // For 230 frames the stunned rhino neither hurts the player 1 unit away nor moves, and
        // within 30 more the stun ends; the two counts bracket the five seconds in the test's
        // name.
        Assert.Equal(0, Drop(230));
        Assert.Equal(stunned, At(Rhino).x, 0.1f);
        Assert.True(Until(() => !rhino.GetBool("IsDown"), 30));
        Assert.False(rhino.GetBool("IsHitWall"));
        Assert.Equal(2, Drop(30));
        Assert.NotEqual(stunned, At(Rhino).x, 0.1f);
    }

    [Fact]
    public void RhinoSumsTheDamageItTakesUntilItsHurtEnds()
    {
        Animator rhino = Arena(255, Rhino);
        Enemie enemie = Play.Get<Enemie>(Rhino);
        Play.Run("frames 30");
        // 60 and 50 add up to 110, which gives IsHit at IsMixHurt and a fall at endHurt; a lone 60
        // afterwards sets IsHit, but IsMixHurt clears it, so the sum starts again once the hurt
        // ends.
        enemie.Hurt(60);
        Play.Run("frames 1");
        enemie.Hurt(50);
        Play.Run($"frames 1\nevent {Rhino} IsMixHurt");
        Assert.True(rhino.GetBool("IsHit"));
        Play.Run($"event {Rhino} endHurt\nframes 30");
        Assert.True(rhino.GetBool("IsDown"));
        enemie.Hurt(60);
        Play.Run("frames 1");
        Assert.True(rhino.GetBool("IsHit"));
        Play.Run($"event {Rhino} IsMixHurt");
        Assert.False(rhino.GetBool("IsHit"));
    }

    /// <summary>The active pooled enemies of the given prefab name.</summary>
    static int Count(string name) => Play.Live<Enemie>("EnemiesPool", name).Length;

    [Fact]
    public void RockBossRunsLaunchesRocksAndSplitsAfterEnoughDamage()
    {
        Animator rock = Arena(305, RockBoss);
        Play.Run($"play {RockBoss} Run\nframes 5");
        Assert.True(At(RockBoss).x < 310);
        Assert.Equal(1, Drop());
        Assert.True(Until(() => rock.GetBool("IsLaunchRock"), 600));
        Play.Run($"play {RockBoss} LaunchRock\nevent {RockBoss} LaunchRock\nframes 30");
        // The large rock is a RockBoss, so a launch shows up either as two SmallRock or as a
        // second RockBoss.
        Assert.True(Count("SmallRock") == 2 || Count("RockBoss") == 2);

        Enemie boss = Play.Get<Enemie>(RockBoss);
        // 45 and 40 add up to 85, enough for IsSplit at endHurt; the Split event then adds two
        // RockBoss.
        boss.Hurt(45);
        Play.Run("frames 1");
        boss.Hurt(40);
        Play.Run($"frames 1\nplay {RockBoss} Hit\nevent {RockBoss} IsMixHurt");
        Assert.True(rock.GetBool("IsHit"));
        Play.Run($"event {RockBoss} endHurt");
        Assert.True(rock.GetBool("IsSplit"));
        int bosses = Count("RockBoss");
        Play.Run($"play {RockBoss} Split\nevent {RockBoss} Split\nframes 30");
        Assert.Equal(bosses + 2, Count("RockBoss"));
    }

    [Fact]
    public void RockBossLaunchesTwoSmallRocksOrOneLargeEachTime()
    {
        Arena(305, RockBoss);
        bool small = false, large = false;
        for (int i = 0; i < 6; i++)
        {
            int smalls = Count("SmallRock"), bosses = Count("RockBoss");
            Play.Run($"event {RockBoss} LaunchRock\nframes 30");
            (int, int) added = (Count("SmallRock") - smalls, Count("RockBoss") - bosses);
            // Each launch adds exactly two small rocks or one large one, and six launches must
            // show both kinds.
            Assert.Contains(added, new[] { (2, 0), (0, 1) });
            small |= added == (2, 0);
            large |= added == (0, 1);
        }
        Assert.True(small && large);
    }

    [Fact]
    public void BeeBossHurtsAtRestShootsAFanMovesToAReentrantPointAndSprints()
    {
        Animator bee = Arena(358, BeeBoss);
        Assert.Equal(1, Drop());
        Assert.Equal(1, Drop(30));
        Assert.True(Until(() => bee.GetBool("IsAttack"), 400));
        Play.Run($"play {BeeBoss} Attack\nevent {BeeBoss} Spine");
        // Three EnemyBullet3 clones with three different velocities form the fan.
        Rigidbody2D[] bullets = Host.Find("EnemiesBulletManager").GetComponentsInChildren<Rigidbody2D>().Where(b => b.gameObject.activeInHierarchy).ToArray();
        Assert.Equal(3, bullets.Length);
        Assert.All(bullets, b => Assert.Equal("EnemyBullet3(Clone)", b.gameObject.name));
        Assert.Equal(3, bullets.Select(b => b.velocity).Distinct().Count());

        Play.Run($"frames 10\nevent {BeeBoss} UnAttack\nplay {BeeBoss} Idle");
        BeeBoss script = Play.Get<BeeBoss>(BeeBoss);
        Assert.True(Until(() => script.reentrantPosition.Any(p => Vector3.Distance(p.position, At(BeeBoss)) < 0.2f), 400));

        Play.MoveTo(At(BeeBoss).x - 4);
        Assert.True(Until(() => bee.GetBool("Sprint"), 200));
        Play.Run($"play {BeeBoss} Sprint");
        // The sprint at a player 4 to the left hits once for 3 and ends within 0.5 of the player's
        // x.
        Assert.Equal(3, Drop(150));
        Assert.Equal(0, Drop(100));
        Assert.Equal(At("Player").x, At(BeeBoss).x, 0.5f);

        // Once 30 s idle, the boss rests: it does not rise to its height above the player though it has a target.
        // A push, such as a bullet's, fades within the rest.
        Play.Run($"play {BeeBoss} Idle");
        // isRest is private, so it is read by reflection.
        FieldInfo rest = typeof(BeeBoss).GetField("isRest", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.True(Until(() => (bool)rest.GetValue(script), 1600));
        Transform body = Host.Find(BeeBoss).transform;
        Rigidbody2D pushed = body.GetComponent<Rigidbody2D>();
        body.position = At("Player") + Vector3.up * 0.5f;
        pushed.velocity = new Vector2(1, 0);
        for (int i = 0; i < 100; i++) Play.Run($"event {BeeBoss} UnAttack\nframes 1");
        // The height where the body was placed must hold to two decimals across the 100 frames.
        Assert.Equal(At("Player").y + 0.5f, body.position.y, 2);
        Assert.True(pushed.velocity.x < 0.01f);

        Enemie enemie = Play.Get<Enemie>(BeeBoss);
        enemie.Hurt(100);
        Play.Run("frames 1");
        Assert.True(bee.GetBool("Death"));
        // The UnActive event after death opens the arena doors and shows its treasure box.
        Play.Run($"event {BeeBoss} UnActive\nframes 2");
        Assert.False(Host.Find("BeeBossZone/DoorLeft").activeSelf);
        Assert.True(Host.Find("BeeBossZone/TreasureBox").activeSelf);
    }
}
