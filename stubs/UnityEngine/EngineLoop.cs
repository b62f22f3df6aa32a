// Stand-in for the Unity player loop: the lifecycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, found by
// name), coroutines and yield instructions, a frame-thread SynchronizationContext, Time, Screen, Debug and Application.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        private readonly Func<bool> _isDone;
        internal AsyncOperation(Func<bool> isDone) { _isDone = isDone; }
        public bool isDone => _isDone();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new();
        internal object waitingOn;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;
    }

    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Object> destroyQueue = new();
        private static readonly List<Coroutine> coroutines = new();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        private static FrameContext context;

        /// <summary>False while the scene is being built: then no lifecycle method is called.</summary>
        public static bool Running { get; private set; }

        /// <summary>Forgets the scene and its state, for a new one.</summary>
        public static void Reset()
        {
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            Running = false;
            Time.time = 0;
            Time.frameCount = 0;
            Input.Reset();
        }

        /// <summary>Calls Awake then OnEnable on every active behaviour of the scene; frames may run after it.</summary>
        public static void Begin()
        {
            context = new FrameContext();
            SynchronizationContext.SetSynchronizationContext(context);
            Running = true;
            var behaviours = Live().ToList();
            foreach (var b in behaviours) Awake(b);
            foreach (var b in behaviours) Enable(b);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.isActiveAndEnabled);

        internal static void Awaken(GameObject root)
        {
            if (!Running) return;
            foreach (var b in root.GetComponentsInChildren<MonoBehaviour>()) ActiveChanged(b);
        }

        internal static void ActiveChanged(MonoBehaviour b)
        {
            if (!Running) return;
            if (b.isActiveAndEnabled)
            {
                Awake(b);
                Enable(b);
            }
            else if (b.onEnabled)
            {
                b.onEnabled = false;
                Call(b, "OnDisable");
            }
        }

        static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        static void Enable(MonoBehaviour b)
        {
            if (b.onEnabled || !b.isActiveAndEnabled) return;
            b.onEnabled = true;
            Call(b, "OnEnable");
        }

        static object Call(MonoBehaviour b, string name)
        {
            var type = b.GetType();
            if (!methods.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                methods[(type, name)] = method;
            }
            try
            {
                return method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>One frame: posted continuations, Start, Update, coroutines, end of frame, destroys.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            context.RunPosted();
            var behaviours = Live().ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
            foreach (var b in behaviours.Where(b => b.isActiveAndEnabled)) Call(b, "Update");
            ResumeCoroutines(endOfFrame: false);
            ResumeCoroutines(endOfFrame: true);
            Input.EndFrame();
            var queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var obj in queue) DestroyNow(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go == null)
            {
                if (obj is Component c && !(c is Transform))
                {
                    Retire(c);
                    c.gameObject.components.Remove(c);
                }
                obj.destroyed = true;
                return;
            }
            foreach (var child in go.rectTransform.children.ToList()) DestroyNow(child.gameObject);
            foreach (var c in go.components) Retire(c);
            go.transform.SetParent(null);
            objects.Remove(go);
            go.destroyed = true;
        }

        static void Retire(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.onEnabled) Call(b, "OnDisable");
                if (b.awoken) Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner)) co.done = true;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                // A coroutine also ends here when only its behaviour is disabled. Unity stops
                // coroutines on deactivation or destruction but keeps them running on a disabled
                // behaviour.
                if (!co.done && !co.owner.isActiveAndEnabled) co.done = true;
                if (!co.done && co.waitingOn is WaitForEndOfFrame == endOfFrame && Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine co) => co.waitingOn switch
        {
            WaitForEndOfFrame => true,
            WaitForSeconds => Time.time >= co.resumeAt,
            Coroutine other => other.done,
            AsyncOperation op => op.isDone,
            CustomYieldInstruction custom => !custom.keepWaiting,
            _ => Time.frameCount > co.yieldFrame,
        };

        /// <summary>Runs the coroutine to its next yield; an exception is logged and ends it.</summary>
        static void Step(Coroutine co)
        {
            while (true)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = current;
                co.yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                return;
            }
        }

        /// <summary>Posted continuations (the download manager's async methods) run on the frame thread.</summary>
        sealed class FrameContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _posted = new();
            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));
            /// <summary>
            /// Send runs the callback at once on the calling thread. From another thread, Unity's
            /// context queues it and waits for the main thread.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            internal void RunPosted()
            {
                for (int n = _posted.Count; n > 0 && _posted.TryDequeue(out var work); n--)
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Every frame advances time by exactly 1/60 s, unlike Unity, where deltaTime is the
        /// measured length of the last frame. WaitForSeconds(0.5f) therefore lasts about 30 frames.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1920 by 1080 here, unlike Unity, which reports the real window or
        /// display size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        private static string _persistentDataPath;

        /// <summary>Set by the start or a test; the folder is created.</summary>
        public static string persistentDataPath
        {
            get => _persistentDataPath;
            // Unity's persistentDataPath is read-only and chosen by the platform; here it stays
            // null until set, and setting it creates the folder.
            set => _persistentDataPath = Directory.CreateDirectory(value).FullName;
        }

        /// <summary>Set while a component is constructed, when the engine refuses the path, as in a field initializer.</summary>
        internal static bool constructing;

        public static string streamingAssetsPath => constructing
            ? throw new InvalidOperationException("get_streamingAssetsPath is not allowed to be called from a MonoBehaviour constructor (or instance field initializer), call it in Awake or Start instead.")
            : Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>The browser is outside the stand-in: the address is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }
}
