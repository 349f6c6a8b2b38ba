// Working replacement for Easy Save 2 (ES2), with only what the game calls: values saved as JSON in
// files under Application.persistentDataPath. "name?tag=t" stores tag t inside file "name", so one file
// holds many tagged values, and Exists of the bare name asks for the file. Written for this project;
// not Easy Save's code.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES2
{
    static (string file, string tag) Parse(string identifier)
    {
        int q = identifier.IndexOf("?tag=");
        string name = q < 0 ? identifier : identifier.Substring(0, q);
        return (Path.Combine(Application.persistentDataPath, name), q < 0 ? "" : identifier.Substring(q + 5));
    }

    static JsonObject Read(string file)
    {
        return File.Exists(file) ? (JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? new JsonObject()) : new JsonObject();
    }

    public static void Save<T>(T data, string identifier)
    {
        var (file, tag) = Parse(identifier);
        JsonObject values = Read(file);
        values[tag] = JsonSerializer.SerializeToNode(data, JsonUtility.options);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, values.ToJsonString());
    }

    public static void Save<T>(List<T> data, string identifier) { Save<List<T>>(data, identifier); }

    public static T Load<T>(string identifier)
    {
        var (file, tag) = Parse(identifier);
        JsonNode node = Read(file)[tag];
        if (node == null) throw new FileNotFoundException("ES2: nothing saved as " + identifier);
        return node.Deserialize<T>(JsonUtility.options);
    }

    public static List<T> LoadList<T>(string identifier) { return Load<List<T>>(identifier); }

    public static bool Exists(string identifier)
    {
        var (file, tag) = Parse(identifier);
        return identifier.Contains("?tag=") ? Read(file).ContainsKey(tag) : File.Exists(file);
    }

    public static void Delete(string identifier)
    {
        var (file, tag) = Parse(identifier);
        if (!identifier.Contains("?tag=")) { File.Delete(file); return; }
        JsonObject values = Read(file);
        values.Remove(tag);
        File.WriteAllText(file, values.ToJsonString());
    }

    public static void SaveImage(Texture2D texture, string path)
    {
        string file = Parse(path).file;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, texture.ToPng());
    }

    public static Texture2D LoadImage(string path) { return Texture2D.FromPng(File.ReadAllBytes(Parse(path).file)); }
}
