// Stand-in for Unity's player loop: the one entry point through which the host and the tests step
// frames, set input and screen size, and let the game fill the scenes it knows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Each frame of Step advances time by this fixed 0.02 seconds, however long the frame
        /// really took; in Unity the frame time follows elapsed real time.
        /// </summary>
        public const float FrameTime = 0.02f;
        internal static readonly List<Object> destroyQueue = new List<Object>();

        /// <summary>Called with a scene's name after the old scene is cleared, before sceneLoaded.</summary>
        public static Action<string> sceneBuilder;

        public static void SetKey(KeyCode key, bool down) => Input.Set(Input.keys, key, down);
        public static void SetMouseButton(int button, bool down) => Input.Set(Input.buttons, button, down);
        public static void SetMousePosition(Vector2 position) => Input.mousePosition = position;
        public static void SetScroll(float amount) => Input.scroll = amount;
        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, then the queued destroys.</summary>
        public static void Step(int frames = 1)
        {
            // FixedUpdate, OnGUI and the physics messages are never sent here, unlike Unity's
            // player loop.
            for (int i = 0; i < frames; i++)
            {
                Time.Advance(FrameTime);
                foreach (var b in Live()) if (!b.started && b.awoken) { b.started = true; Call(b, "Start"); }
                foreach (var b in Live()) if (b.started) Call(b, "Update");
                foreach (var b in Live(false)) foreach (var co in b.coroutines.ToArray()) if (!co.done) co.Resume();
                foreach (var b in Live()) if (b.started) Call(b, "LateUpdate");
                FlushDestroys();
                Input.EndFrame();
            }
        }

        public static int RunningCoroutines => Live(false).Sum(b => b.coroutines.Count);

        /// <summary>Steps frames until the condition holds; false if it still fails after maxFrames.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Step(); }
            return condition();
        }

        static List<MonoBehaviour> Live(bool enabledOnly = true) =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
                .Where(b => b && (b.enabled || !enabledOnly)).ToList();

        internal static void FlushDestroys()
        {
            var queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in queue) if (o) DestroyNow(o);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static void Call(Component c, string method)
        {
            var key = (c.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                var result = m.Invoke(c, null);
                // Any message that returns an IEnumerator is started as a coroutine here, Update
                // and Awake included; Unity allows this for Start but reports an error for Update.
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b && b.enabled) Call(b, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c && go.activeInHierarchy) Wake(c);
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.OfType<MonoBehaviour>()) c.StopAllCoroutinesInternal();
            foreach (var c in go.components.OfType<Behaviour>()) if (c.awoken && c.enabled) Call(c, "OnDisable");
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.SetParentRaw(null);
                GameObject.all.Remove(go);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb) mb.StopAllCoroutinesInternal();
            if (c is Behaviour b && b.awoken)
            {
                if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void LoadScene(string sceneName)
        {
            foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.kept && (g.hideFlags & HideFlags.DontSave) == 0).ToList())
                DestroyNow(go);
            SceneManagement.SceneManager.active = new SceneManagement.Scene(sceneName);
            sceneBuilder?.Invoke(sceneName);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        int yieldedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Resume()
        {
            while (!done)
            {
                if (waitingOn != null && (Time.frameCount <= yieldedFrame || Waiting(waitingOn))) return;
                waitingOn = null;
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; stack.Clear(); }
                if (!more)
                {
                    if (stack.Count > 0) stack.Pop();
                    if (stack.Count == 0) { done = true; owner.coroutines.Remove(this); }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                waitingOn = current ?? NextFrame;
                yieldedFrame = Time.frameCount;
                return;
            }
        }

        static readonly object NextFrame = new object();

        static bool Waiting(object w)
        {
            switch (w)
            {
                case WaitForSeconds s: return Time.time < s.until;
                case CustomYieldInstruction c: return c.keepWaiting;
                case Coroutine co: return !co.done;
                default: return false;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float until;
        /// <summary>
        /// The end time is fixed when the object is built, so a WaitForSeconds that is kept and
        /// yielded again later waits less or not at all; Unity measures each wait from the moment
        /// it is yielded.
        /// </summary>
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
}
