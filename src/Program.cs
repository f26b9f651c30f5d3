using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the game without Unity: scenes are built by SceneSetup, the main menu is opened, and the
/// console stands in for mouse, keyboard and screen.
/// </summary>
public static class Program
{
    public static void Main()
    {
        SceneSetup.register();
        SceneManager.LoadScene("main_menu");
        ConsoleDevice.Run(Console.In, Console.Out);
    }
}
