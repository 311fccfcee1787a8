// The engine's part for the scripts in src/: loads the level, reads the player's input from
// standard input, a command a line, runs the frames and prints a status line after each command.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs commands until a script calls Application.Quit or standard input ends.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Game game = new Game();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) game.Run(line);
    }
}

public class Game
{
    public Game()
    {
        // Makes numbers parse and print with '.' as the decimal separator whatever the machine's
        // locale is.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Resets the engine before the scene is built, so time starts at 0 and no objects are left
        // from before.
        Engine.Reset();
        // The project's input settings.
        Input.DefineAxis("Roll", KeyCode.Q, KeyCode.R);
        SceneManager.AddScene(Level.SceneName, Level.Build);
        SceneManager.LoadScene(Level.SceneName);
        // One empty frame runs Start on every behaviour before the first status line is printed.
        Frames(1, new KeyCode[0]);
        Console.WriteLine(Status());
    }

    /// <summary>Runs one command, then prints the status line; '#' starts a comment.</summary>
    public void Run(string line)
    {
        // Text after the first '#' is dropped, then the rest is split on spaces. For example,
        // "hold W A 10 # walk" gives hold, W, A, 10.
        string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "hold":
                    // The last word is the frame count and the words in between are keys. "hold W
                    // A 10" holds W and A for 10 frames, and "hold 10" holds nothing for 10
                    // frames.
                    Frames(Number(words[^1]), words[1..^1].Select(Key).ToArray());
                    break;
                case "press":
                    // The key is held for one frame and released on the next, so GetKeyDown sees
                    // it once and the command takes two frames.
                    Frames(1, new[] { Key(words[1]) });
                    Frames(1, new KeyCode[0]);
                    break;
                case "mouse":
                    // "mouse 5 -2 10" gives mouse deltas of 5 and -2 on each of 10 frames. Number
                    // parses integers only.
                    Frames(Number(words[3]), new KeyCode[0], Number(words[1]), Number(words[2]));
                    break;
                case "scroll":
                    Frames(1, new KeyCode[0], 0f, 0f, Number(words[1]));
                    break;
                case "wait":
                    Frames(Number(words[1]), new KeyCode[0]);
                    break;
                case "click":
                    // UIManager is checked first, then DropdownSample, each for a public method it
                    // declares itself. The first match wins, and the method is invoked with no
                    // arguments.
                    MonoBehaviour script = new MonoBehaviour[] { Level.ui, Level.dropdownSample }
                        .FirstOrDefault(s => s.GetType().GetMethod(words[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) != null);
                    if (script == null) throw new FormatException("No button calls " + words[1]);
                    script.GetType().GetMethod(words[1]).Invoke(script, null);
                    Frames(1, new KeyCode[0]);
                    break;
                case "pick":
                    TMP_Dropdown dropdown = GameObject.Find(words[1])?.GetComponent<TMP_Dropdown>();
                    if (dropdown == null) throw new FormatException("No dropdown " + words[1]);
                    dropdown.value = Number(words[2]);
                    Frames(1, new KeyCode[0]);
                    break;
                case "select":
                    GameObject selected = GameObject.Find(words[1]);
                    if (selected == null) throw new FormatException("No object " + words[1]);
                    // Sends the message without running a frame, so time does not advance; the
                    // printed gizmos come before the status line.
                    Engine.SendToObject(selected, "OnDrawGizmosSelected");
                    break;
                default:
                    throw new FormatException("Unknown command: " + words[0]);
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine("Skipped: " + line.Trim() + " (" + e.Message + ")");
            return;
        }
        Console.WriteLine(Status());
    }

    static int Number(string word) => int.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Key names are case-sensitive: "W" parses but "w" does not.
    /// </summary>
    static KeyCode Key(string word) => Enum.TryParse(word, out KeyCode key) ? key : throw new FormatException("Unknown key: " + word);

    /// <summary>
    /// The same input is applied on every frame of the run. GetKeyDown therefore fires only on the
    /// first frame, and only if the key was not held on the frame before. The loop stops early once
    /// quit is requested.
    /// </summary>
    static void Frames(int count, KeyCode[] keys, float mouseX = 0f, float mouseY = 0f, float scroll = 0f)
    {
        for (int i = 0; i < count && !Application.quitRequested; i++)
        {
            Input.SetFrame(keys, mouseX, mouseY, scroll);
            Engine.Step();
        }
    }

    /// <summary>The screen of this stand-in: what the game shows after a command.</summary>
    public static string Status()
    {
        // Camera.main is null when no camera is tagged MainCamera; the camera part then reads
        // "nothing".
        Transform body = Level.player.transform, camera = Camera.main?.transform;
        Rigidbody jet = Level.jet.GetComponent<Rigidbody>();
        AudioSource engine = Level.jet.GetComponent<AudioSource>();
        string panel = string.Join("+", Level.panels.Where(p => p.activeInHierarchy).Select(p => p.name));
        string weapon = string.Join("+", Level.weaponHolder.transform.Cast<Transform>().Select(t => t.name));
        // Level.enemies keeps its references, so a destroyed enemy tests false and is printed as
        // "gone".
        string enemies = string.Join(", ", Level.enemies.Select(e => e.name + " " + (e ? e.transform.position.ToString() : "gone")));
        return $"[{Time.time:F2} s] {UIManager.currentState} panel {panel} | player {body.position} heading {Heading(body):F0}"
            + $" | health {Level.healthSlider.value:F2} overlay {Level.damageOverlay.color.a:F2} | weapon {weapon} | {Level.enemyCounter.text} | {enemies}"
            + $" | jet {Level.jet.transform.position} speed {jet.linearVelocity.magnitude:F1}" + (engine.isPlaying ? $" engine pitch {engine.pitch:F2}" : "")
            + $" | camera on {(camera?.parent == null ? "nothing" : camera.parent.name)} | cursor {Cursor.lockState}"
            + $" | dropdown sample \"{Level.dropdownText.text.Replace("\n", " ")}\"";
    }

    /// <summary>The compass heading in degrees: 0 along +z, 90 along +x.</summary>
    public static float Heading(Transform transform) => (float)(Math.Atan2(transform.forward.x, transform.forward.z) * 180.0 / Math.PI);
}
