// Does Unity's part for the game: loads scene 0, then reads input lines until their end and prints what
// the screen shows after each, until the game quits. Save data goes to ./save, or to the folder in ICECREAM_SAVE_DIR.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Application.persistentDataPath = Environment.GetEnvironmentVariable("ICECREAM_SAVE_DIR") ?? Path.Combine(Environment.CurrentDirectory, "save");
        GameScene.Register();
        SceneManager.LoadScene(0);
        Engine.Frame();
        Console.WriteLine(Player.Screen());
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
                continue;
            Console.WriteLine("> " + line.Trim());
            Player.Do(line.Trim());
            Console.WriteLine(Player.Screen());
        }
    }
}
