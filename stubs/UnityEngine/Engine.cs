// Stand-in for the Unity player loop: the host builds scenes, runs frames at a fixed 60 per second and
// presses input; messages (Awake, OnEnable, Start, Update, OnDestroy), coroutines, Invoke and deferred
// Destroy run here. Written for this project; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The live objects; Asset and DestroyNow take objects out of it.</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly HashSet<object> pressed = new HashSet<object>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int building, activeScene = -1, pendingScene = -1;
        public const float FrameTime = 1f / 60f;

        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        /// <summary>Registers the code that builds the scene of a build index, as the editor's scene would hold it.</summary>
        public static void RegisterScene(int buildIndex, Action builder) { scenes[buildIndex] = builder; }

        /// <summary>The live objects of the scene and those kept across loads.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.ToList(); } }

        /// <summary>Takes an object built by the host out of the scene, as a prefab or other asset.</summary>
        public static T Asset<T>(T obj) where T : Object
        {
            GameObject go = obj as GameObject ?? ((Component)(Object)obj).gameObject;
            foreach (Transform t in go.transform.Walk()) { objects.Remove(t.gameObject); t.gameObject.live = false; }
            return obj;
        }

        /// <summary>Presses a KeyCode, a button name or a mouse button for the next frame.</summary>
        public static void Press(object input) { pressed.Add(input); }

        /// <summary>Runs frames for the given scaled seconds (at least one frame).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Ends every object, tween, coroutine and timer, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pressed.Clear();
            DG.Tweening.DOTween.KillAll();
            Time.time = 0; Time.timeScale = 1; activeScene = pendingScene = -1;
            AudioListener.volume = 1;
        }

        public static void Frame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            var live = Behaviours().ToList();
            foreach (MonoBehaviour b in live)
                if (!b.started && Runs(b)) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in live)
                if (b.started && Runs(b)) Send(b, "Update");
            foreach (Invocation inv in invokes.ToList())
                while (invokes.Contains(inv) && inv.at <= Time.time && Runs(inv.owner))
                {
                    if (inv.repeat < 0) invokes.Remove(inv); else inv.at += Math.Max(inv.repeat, 0.0001f);
                    Send(inv.owner, inv.method);
                }
            foreach (Coroutine c in coroutines.ToList())
                if (!(c.waiting is WaitForEndOfFrame) && c.frame != Time.frameCount) Step(c);
            DG.Tweening.DOTween.Step(Time.deltaTime);
            foreach (Coroutine c in coroutines.ToList())
                if (c.waiting is WaitForEndOfFrame) Step(c);
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            pressed.Clear();
            if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; Load(s); }
        }

        static bool Runs(MonoBehaviour b) { return b && b.enabled && b.awoken && b.gameObject.activeInHierarchy; }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(o => o.components).OfType<MonoBehaviour>();
        }

        internal static void Load(int index)
        {
            foreach (GameObject go in objects.ToList())
                if (!go.transform.root.gameObject.keep && go.transform.parent == null) DestroyNow(go);
            activeScene = index;
            int first = objects.Count;
            building++;
            try { scenes[index](); }
            finally { building--; }
            foreach (GameObject go in objects.Skip(first).ToList()) go.live = true;
            foreach (GameObject go in objects.Skip(first).Where(g => g.transform.parent == null).ToList())
                if (go.activeSelf) Activate(go);
        }

        internal static void Register(GameObject root)
        {
            foreach (Transform t in root.transform.Walk())
            {
                if (!objects.Contains(t.gameObject)) objects.Add(t.gameObject);
                t.gameObject.live = building == 0;
            }
            if (building == 0 && root.activeInHierarchy) Activate(root);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Transform t in go.transform.Walk().ToList())
                if (t.gameObject.activeInHierarchy && t.gameObject.live)
                    foreach (Component c in t.gameObject.Components) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        /// <summary>
        /// Sends OnDestroy to awoken behaviours with no OnDisable before it, for whole objects and
        /// for single components alike, unlike Unity, which first sends OnDisable to each behaviour
        /// that is enabled on an active object.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform t in go.transform.Walk().Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.Components)
                        if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                    foreach (Component c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Component comp)
            {
                if (comp is Behaviour b && b.awoken) Send(b, "OnDestroy");
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            o.destroyed = true;
            coroutines.RemoveAll(c => !c.owner);
            invokes.RemoveAll(i => !i.owner);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(object target, string message)
        {
            var key = (target.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = target.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (!coroutines.Contains(c)) return;
            c.frame = Time.frameCount;
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); return; }
            if (c.waiting is WaitForSeconds && Time.time < c.until) return;
            if (c.waiting is IEnumerator inner && inner.MoveNext()) return;
            c.waiting = null;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); coroutines.Remove(c); return; }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds w) { c.waiting = w; c.until = Time.time + w.seconds; return; }
                if (y is CustomYieldInstruction || y is AsyncOperation) { c.waiting = y is AsyncOperation op ? op.Wait() : (IEnumerator)y; return; }
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is Coroutine other) { c.waiting = Until(other); return; }
                c.waiting = y;
                return;
            }
            coroutines.Remove(c);
        }

        static IEnumerator Until(Coroutine other) { while (coroutines.Contains(other)) yield return null; }
    }
}
