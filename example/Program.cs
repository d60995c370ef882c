using System;
using UnityEngine;

/// <summary>
/// The start: does the host's part. Registers the scenes, loads the main menu and plays the game
/// from commands on standard input, one a line (see README.md).
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Host.Load(0);
        Host.Run(Console.In);
    }
}
