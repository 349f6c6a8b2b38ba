// Stand-in for Unity's UI, events, video, networking and scene management, with only what the game
// calls: Image, RawImage, Button, UnityEvent, VideoPlayer, WWW, UnityWebRequest, SceneManager.
// Written for this project; not Unity's code. Downloads read local paths and file:// URLs at once;
// other URLs go through HttpClient, and a yield on a download waits for it to end, as the frames
// here run faster than real time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override Component Copy()
        {
            var c = (Button)base.Copy();
            c.onClick = new ButtonClickedEvent { listeners = new List<UnityAction>(onClick.listeners) };
            return c;
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public string url;
        public Texture texture;
    }
}

namespace UnityEngine
{
    /// <summary>A download under way; a coroutine that yields it resumes when it is done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<byte[]> task;
        public WWW(string url) { task = Networking.UnityWebRequest.Fetch(url); }
        public override bool keepWaiting { get { ((IAsyncResult)task).AsyncWaitHandle.WaitOne(); return false; } }
        public string error { get { return task.IsFaulted ? task.Exception.InnerException.Message : null; } }
        public byte[] bytes { get { return task.Result; } }
        public Texture2D texture { get { return Texture2D.FromPng(bytes); } }
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        static readonly HttpClient http = new HttpClient();
        string url;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task<byte[]> t = Fetch(url);
            return new UnityWebRequestAsyncOperation
            {
                task = t.ContinueWith(r =>
                {
                    if (r.IsFaulted) error = r.Exception.InnerException.Message;
                    else downloadHandler.text = System.Text.Encoding.UTF8.GetString(r.Result);
                }, TaskContinuationOptions.ExecuteSynchronously)
            };
        }

        internal static Task<byte[]> Fetch(string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://")) return http.GetByteArrayAsync(url);
            string path = url.StartsWith("file://") ? "/" + url.Substring(7).TrimStart('/') : url;
            try { return Task.FromResult(File.ReadAllBytes(path)); }
            catch (Exception e) { return Task.FromException<byte[]>(e); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.activeScene }; }

        /// <summary>Destroys every object not kept across loads and rebuilds the scene through the builder that
        /// the host registered; during a frame this happens at its end, as in Unity.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (Time.frameCount == 0 || Engine.activeScene < 0) Engine.Load(sceneBuildIndex);
            else Engine.pendingScene = sceneBuildIndex;
        }
    }
}
