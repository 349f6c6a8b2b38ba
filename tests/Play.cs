// Starts the game as the example program does, each test in its own save folder, and reads the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CandyCoded.HapticFeedback;
using Obdatec.Extend;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Wb.Extend;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static readonly AndroidJavaObject Activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
    public static Dictionary<string, object> Answers = new Dictionary<string, object>();

    /// <summary>A fresh player on the given platform with an empty save folder, in the new cohort unless
    /// the saves say otherwise; nothing is loaded.</summary>
    public static void Fresh(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        Engine.Reset();
        Application.platform = platform;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "icecream-tests", Guid.NewGuid().ToString("N"));
        Application.streamingAssetsPath = Path.Combine(Application.persistentDataPath, "StreamingAssets");
        Application.openedUrls.Clear();
        Application.quit = false;
        typeof(Singleton<Obdatec.AndroidBridge>).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        AndroidJavaObject.currentActivity = platform == RuntimePlatform.Android ? Activity : null;
        AndroidJavaObject.calls.Clear();
        Answers = new Dictionary<string, object> { ["getEnablePushIndex"] = -1 };
        AndroidJavaObject.handler = (cls, method, args) => Answers.TryGetValue(method, out object a) ? (a is Func<object[], object> f ? f(args) : a) : null;
        HapticFeedback.given.Clear();
        ExitPanelUI.isExistExitPanel = ExitPanelUI.isExistExit = ExitPanelUI.isGameExit = false;
        ES2.Save("cohort_1", "cohort");
        ES2.Save("cohort_3", "cohort2");
    }

    /// <summary>Loads (or reloads) scene 0 and runs its first frame.</summary>
    public static gameManager Load()
    {
        GameScene.Register();
        SceneManager.LoadScene(0);
        Engine.Frame();
        Engine.Frame();
        return Manager;
    }

    public static gameManager Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        Fresh(platform);
        return Load();
    }

    public static gameManager Manager { get { return GameObject.FindWithTag("manager").GetComponent<gameManager>(); } }

    public static void Do(params string[] lines)
    {
        foreach (string line in lines) Player.Do(line);
    }

    /// <summary>Pours one tap until the level is complete.</summary>
    public static void PourLevel()
    {
        Do("startPouring 0", "wait 7", "stopPouring 0", "wait 2");
    }

    public static GameObject Find(string name) { return Engine.Objects.FirstOrDefault(o => o.name == name); }

    public static T Get<T>(string name) { return Find(name).GetComponent<T>(); }

    public static string Text(string name) { return Get<TextMeshProUGUI>(name).text; }

    public static bool Shown(string name) { var o = Find(name); return o != null && o.activeInHierarchy; }

    /// <summary>The names of the activity's methods called so far.</summary>
    public static List<string> Called { get { return AndroidJavaObject.calls.Select(c => c.method).ToList(); } }

    public static object[] ArgsOf(string method) { return AndroidJavaObject.calls.Last(c => c.method == method).args; }
}
