using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Starts the program afresh in this process, as its Main does, and plays typed commands through
/// the console device. Saves and PlayerPrefs go to a temporary folder.
/// </summary>
public static class Play
{
    static Play()
    {
        var dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
        SceneSetup.register();
    }

    public static void init() { }

    /// <summary>A new start at the main menu (TurnManager is static, as a new process would
    /// have it), then the commands; returns what they printed.</summary>
    public static string start(string commands)
    {
        EngineLoop.Reset();
        TurnManager.reset();
        SceneManager.LoadScene("main_menu");
        return run(commands);
    }

    /// <summary>More commands in the running program.</summary>
    public static string run(string commands)
    {
        var output = new StringWriter();
        ConsoleDevice.Run(new StringReader(commands), output);
        return output.ToString();
    }

    /// <summary>Asserts that each line is in what a command printed.</summary>
    public static void seen(string shown, params string[] lines) => Array.ForEach(lines, line => Assert.Contains(line, shown));
}
