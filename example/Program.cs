// Does Unity's part for the game: loads scene 0, then reads input lines until their end and prints what
// the screen shows after each, until the game quits. Save data goes to ./save, or to the folder in ICECREAM_SAVE_DIR.
// With ICECREAM_ANDROID set, it plays the phone's part through the activity stand-in.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Application.persistentDataPath = Environment.GetEnvironmentVariable("ICECREAM_SAVE_DIR") ?? Path.Combine(Environment.CurrentDirectory, "save");
        string android = Environment.GetEnvironmentVariable("ICECREAM_ANDROID");
        if (android != null)
        {
            // The phone's part: the activity stand-in prints each call and answers from the variable's method=answer pairs.
            Application.platform = RuntimePlatform.Android;
            AndroidJavaObject.currentActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            var answers = android.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1] : "");
            AndroidJavaObject.handler = (cls, method, args) =>
            {
                Console.WriteLine("  [activity] " + method + "(" + string.Join(", ", args) + ")");
                return answers.TryGetValue(method, out string answer) ? answer : null;
            };
        }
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
