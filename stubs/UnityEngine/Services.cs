// Stand-in for Unity's engine services and built-in components (Time, Input, Application, Screen, Debug,
// Resources, JsonUtility, Physics, audio, cameras, textures, materials, renderers, Animator, CanvasGroup,
// the Android Java bridge as a recording device stand-in, inspector attributes). Written for this
// project from its calls; not Unity's code. Nothing is rendered: textures hold blank pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, time, timeScale = 1;
        public static int frameCount;
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.pressed.Contains(key); }
        public static bool GetButtonDown(string buttonName) { return Engine.pressed.Contains(buttonName); }
        public static bool GetMouseButtonDown(int button) { return Engine.pressed.Contains(button); }
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, LinuxPlayer, Android }

    public static class Application
    {
        /// <summary>
        /// Fixed value; Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath = Path.Combine(Environment.CurrentDirectory, "save");
        public static string dataPath = AppContext.BaseDirectory;
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static int targetFrameRate;
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quit;

        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("[Application] OpenURL " + url); }
        public static void Quit()
        {
            quit = true;
            Debug.Log("[Application] Quit");
            foreach (GameObject go in Engine.Objects)
                foreach (Component c in go.Components)
                    if (c is MonoBehaviour) Engine.Send(c, "OnApplicationQuit");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size; Unity reports the real screen or window size in pixels.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// With IncludeFields, System.Text.Json fills public fields and public properties, whereas
        /// Unity's JsonUtility fills public and [SerializeField] private fields and no properties.
        /// </summary>
        internal static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    /// <summary>Loads Resources/&lt;path&gt;.json from the build output: ScriptableObject data by its fields, or a
    /// GameObject view given as its name, its components' type names and its children.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue(path, out Object o) && o) return (T)o;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            string json = File.ReadAllText(file);
            Engine.building++;
            try { o = typeof(GameObject).IsAssignableFrom(typeof(T)) ? Engine.Asset(View(JsonNode.Parse(json))) : (Object)JsonSerializer.Deserialize(json, typeof(T), JsonUtility.options); }
            finally { Engine.building--; }
            o.name = path;
            loaded[path] = o;
            return (T)o;
        }

        static GameObject View(JsonNode node)
        {
            var go = new GameObject((string)node["name"]);
            foreach (JsonNode c in node["components"]?.AsArray() ?? new JsonArray())
                go.AddComponent(typeof(Component).Assembly.GetTypes().First(t => t.Name == (string)c && typeof(Component).IsAssignableFrom(t)));
            foreach (JsonNode child in node["children"]?.AsArray() ?? new JsonArray())
                View(child).transform.SetParent(go.transform, false);
            return go;
        }
    }

    public struct RaycastHit { public Vector3 point; }

    public static class Physics
    {
        /// <summary>The scene's only collider is the ground plane at y = 0.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = default;
            if (Math.Abs(direction.y) < 1e-6f || origin.y / -direction.y < 0) return false;
            hit.point = origin + direction * (origin.y / -direction.y);
            return true;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, isPlaying;
        /// <summary>
        /// Play and Stop only flip isPlaying and no sound is made; unlike Unity, isPlaying stays
        /// true after a non-looping clip would have ended.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public RenderTexture targetTexture;
        public static Camera main { get { return GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>(); } }
        /// <summary>
        /// Empty, unlike Unity, which renders the camera's view into its target.
        /// </summary>
        public void Render() { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public enum TextureFormat { RGBA32 }

    public class Texture2D : Texture
    {
        internal byte[] pixels;
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width; this.height = height;
            pixels = new byte[width * height * 4];
        }
        /// <summary>
        /// Empty: Unity copies pixels from the active render target, but here the pixels are left
        /// as they were.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>Encodes as a PNG file (RGBA, 8 bits, unfiltered rows).</summary>
        internal byte[] ToPng()
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++) { raw.WriteByte(0); raw.Write(pixels, y * width * 4, width * 4); }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Decodes a PNG written by ToPng; other data gives an 8 x 8 blank texture.</summary>
        internal static Texture2D FromPng(byte[] data)
        {
            if (data == null || data.Length < 33 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G' || data[24] != 8 || data[25] != 6) return new Texture2D(8, 8);
            var tex = new Texture2D(ReadInt(data, 16), ReadInt(data, 20));
            var packed = new MemoryStream();
            for (int at = 8; at + 8 <= data.Length; at += 12 + ReadInt(data, at))
                if (System.Text.Encoding.ASCII.GetString(data, at + 4, 4) == "IDAT") packed.Write(data, at + 8, ReadInt(data, at));
            packed.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] rows = raw.ToArray();
            for (int y = 0; y < tex.height; y++) Array.Copy(rows, y * (tex.width * 4 + 1) + 1, tex.pixels, y * tex.width * 4, tex.width * 4);
            return tex;
        }

        static int ReadInt(byte[] d, int at) { return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]; }
        static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static void Chunk(Stream s, string type, byte[] body)
        {
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head.Concat(body))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            s.Write(BigEndian(body.Length)); s.Write(head); s.Write(body); s.Write(BigEndian((int)~crc));
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    /// <summary>Named colour properties; color is "_Color".</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source) { name = source.name; colors = new Dictionary<string, Color>(source.colors); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { colors.TryGetValue(propertyName, out Color c); return c; }
        public bool HasProperty(string propertyName) { return colors.ContainsKey(propertyName); }
    }

    /// <summary>material gives each renderer its own copy on first use, as Unity does.</summary>
    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool own;
        public bool enabled = true;
        public Material material
        {
            get { if (!own && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); own = true; } return sharedMaterial; }
            set { sharedMaterial = value; own = true; }
        }
        internal override Component Copy() { var c = (Renderer)base.Copy(); c.own = false; return c; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
        /// <summary>
        /// Unity's Instantiate leaves the copied MeshFilter pointing at the same mesh; this stub
        /// gives the copy a new empty mesh.
        /// </summary>
        internal override Component Copy() { var c = (MeshFilter)base.Copy(); c.mesh = new Mesh(); return c; }
    }

    /// <summary>Holds its parameters; clips and their animation events are played by the host.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bools.TryGetValue(name, out bool v); return v; }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    /// <summary>A device stand-in for the Java bridge: every call is recorded; answers come from the host's
    /// handler, else default values. The activity is null unless the host gives one.</summary>
    public class AndroidJavaObject
    {
        public static readonly List<(string className, string method, object[] args)> calls = new List<(string, string, object[])>();
        public static Func<string, string, object[], object> handler;
        public static AndroidJavaObject currentActivity;
        public readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { Answer(methodName, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            object r = Answer(methodName, args);
            return r == null ? default : r is ReturnType t ? t : (ReturnType)Convert.ChangeType(r, typeof(ReturnType));
        }

        object Answer(string methodName, object[] args)
        {
            calls.Add((className, methodName, args));
            return handler?.Invoke(className, methodName, args);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            // Only UnityPlayer.currentActivity is answered; any other static field gives default
            // here, where Unity would read the Java field.
            object v = className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? currentActivity : null;
            return v is FieldType f ? f : default;
        }
    }

    public class AsyncOperation
    {
        internal System.Threading.Tasks.Task task;
        internal System.Collections.IEnumerator Wait() { ((IAsyncResult)task).AsyncWaitHandle.WaitOne(); yield break; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)] public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Audio { }
namespace UnityEngine.SocialPlatforms { }
