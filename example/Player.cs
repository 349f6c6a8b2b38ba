// Turns input lines into what a player, a button or an animation event does, and tells what the
// screen shows.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    /// <summary>Runs one input line; see the README for the commands.</summary>
    public static void Do(string line)
    {
        // Splitting drops repeated spaces; a blank line or one starting with # does nothing and
        // advances no frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        string[] args = words.Skip(1).ToArray();
        switch (words[0])
        {
            case "wait":
                // The number parses with the invariant culture, so 0.5 reads alike everywhere;
                // wait returns before the Engine.Frame that other commands end with.
                Engine.Run(float.Parse(args[0], CultureInfo.InvariantCulture));
                return;
            case "key":
                // The key name must match a KeyCode member, case included.
                Engine.Press(Enum.Parse<KeyCode>(args[0]));
                break;
            case "show":
            case "hide":
                Find(args[0], 1).SetActive(words[0] == "show");
                break;
            case "send":
                // The optional third word is the message's argument; without it null is sent.
                Find(args[0], 1).SendMessage(args[1], args.Length > 2 ? args[2] : null);
                break;
            case "click":
                // The optional second word picks the n-th object of that name; a hidden or
                // non-interactable button is reported, not pressed.
                Button button = Find(args[0], args.Length > 1 ? int.Parse(args[1]) : 1)?.GetComponent<Button>();
                if (button == null || !button.interactable || !button.gameObject.activeInHierarchy)
                    Console.WriteLine("  (no button to tap: " + args[0] + ")");
                else
                {
                    Engine.Press(0);
                    button.onClick.Invoke();
                }
                break;
            default:
                try { Call(words[0], args); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                break;
        }
        Engine.Frame();
    }

    /// <summary>The n-th object of that name, active or not.</summary>
    static GameObject Find(string name, int n)
    {
        // n counts from 1 in Engine.Objects order; past the last match the result is null.
        return Engine.Objects.Where(o => o.name == name).Skip(n - 1).FirstOrDefault();
    }

    /// <summary>Calls the public method of that name on the first active component that has one.</summary>
    static void Call(string method, string[] args)
    {
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy))
            foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
            {
                // A public method matches by name and argument count; ones declared on
                // MonoBehaviour itself are skipped.
                MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length && x.DeclaringType != typeof(MonoBehaviour));
                if (m == null)
                    continue;
                // Each word becomes its parameter's type, so equipCone 5 passes the int 5.
                object[] values = m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                object result = m.Invoke(c, values);
                // A returned IEnumerator runs as a coroutine on the answering component; only that
                // first match is called.
                if (result is IEnumerator routine)
                    c.StartCoroutine(routine);
                return;
            }
        Console.WriteLine("  (nothing on screen answers " + method + ")");
    }

    /// <summary>The panels shown and the texts of the labels shown.</summary>
    public static string Screen()
    {
        var shown = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
        // (Clone) is dropped only for the Panel test; the listed name keeps it.
        string panels = string.Join(", ", shown.Where(o => o.name.Replace("(Clone)", "").EndsWith("Panel")).Select(o => o.name));
        string labels = string.Join(" | ", shown.Select(o => o.GetComponent<TextMeshProUGUI>()).Where(t => t != null && t.text != "").Select(t => t.gameObject.name + "=" + t.text));
        return "  panels: " + panels + "\n  labels: " + labels;
    }
}
