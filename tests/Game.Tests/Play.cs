using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the host as the example does: the example's scenes, commands, and reading objects.</summary>
static class Play
{
    /// <summary>A fresh start in a scene, with Application.dataPath in a new temporary folder.</summary>
    public static void Start(int scene)
    {
        Scenes.Register();
        Host.Reset();
        Random.InitState(7);
        Menu.isContinue = false;
        Application.dataPath = Directory.CreateTempSubdirectory().FullName;
        Host.Load(scene);
    }

    /// <summary>The level, past the first frame.</summary>
    public static void Level()
    {
        Start(2);
        Run("frames 1");
    }

    /// <summary>Runs commands and gives back what they printed; a script's exception fails the test.</summary>
    public static string Run(string commands)
    {
        string printed = Host.Run(commands);
        Assert.DoesNotContain("Exception", printed);
        return printed;
    }

    public static T Get<T>(string path) => Host.Find(path).GetComponent<T>();

    /// <summary>The active components of T under a pool or manager, of the objects so named where a name is given.</summary>
    public static T[] Live<T>(string holder, string name = null) where T : Component =>
        Host.Find(holder).GetComponentsInChildren<T>().Where(c => c.gameObject.activeInHierarchy && (name == null || c.name == name)).ToArray();

    public static PlayerController Player => Get<PlayerController>("Player");

    /// <summary>Opens the first chest, which puts the SMG and the shotgun in the empty backpack, and closes the gather view.</summary>
    public static void OpenFirstChest()
    {
        MoveTo(10);
        Run("press Interaction\nframes 1\npress Fire1\nframes 1");
    }

    /// <summary>Puts the player at x on the ground and lets physics settle.</summary>
    public static void MoveTo(float x, float y = 1)
    {
        Host.Find("Player").transform.position = new Vector3(x, y, 0);
        Run("frames 2");
    }
}
