using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new game at its start screen, played through the example's commands.</summary>
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    readonly Game game;

    protected GameTest()
    {
        Console.SetOut(output);
        game = new Game();
    }

    public void Dispose() => Console.SetOut(console);

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands) game.Run(command);
        return output.ToString();
    }

    protected static string Panels => string.Join("+", Level.panels.Where(p => p.activeInHierarchy).Select(p => p.name));
    protected static Vector3 PlayerPosition => Level.player.transform.position;
    protected static string Weapon => string.Join("+", Level.weaponHolder.transform.Cast<Transform>().Select(t => t.name));
    protected static GameObject Patroller => Level.enemies[0];
    protected static GameObject Guard => Level.enemies[1];
    protected static PlayerHealth Health => Level.player.GetComponent<PlayerHealth>();
}
