// Stand-in for the Unity engine's player loop (UnityEngine): messages in Unity's order, coroutines, time and
// scene loading through builders the host registers. Unity is not rebuilt here; this plain stand-in lets the scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// A public writable field here, where Unity's Time.deltaTime is read-only; the engine loop
        /// sets it to the fixed step during FixedUpdate and to the scaled frame time for Update.
        /// </summary>
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float timeScale = 1f;
        /// <summary>
        /// Internal in this stub, so the game's scripts cannot read Time.time as they can in Unity;
        /// it advances by the scaled frame time each frame.
        /// </summary>
        internal static float time;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // The host's part of the engine: it registers scene builders and runs frames.
    public static class Engine
    {
        public const float frameTime = 1f / 60f;
        public const float fixedTime = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<(float, Object)> timedDestroy = new List<(float, Object)>();
        static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading;
        static string sceneToLoad;
        static float fixedAccumulator;
        public static int frameCount;
        public static bool quit;
        public static string sceneName;
        public static List<Exception> exceptions = new List<Exception>();

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        internal static void RequestScene(string name) => sceneToLoad = name;

        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

        public static void RunSeconds(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / frameTime); i < n && !quit; i++) Frame();
        }

        public static void Frame()
        {
            Time.unscaledDeltaTime = frameTime;
            RunStarts();
            fixedAccumulator += frameTime * Time.timeScale;
            while (fixedAccumulator >= fixedTime - 1e-5f)
            {
                fixedAccumulator -= fixedTime;
                Time.deltaTime = fixedTime;
                Broadcast("FixedUpdate");
                Physics2D.Step(fixedTime);
                Resume(c => c.wait is WaitForFixedUpdate);
            }
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            Broadcast("Update");
            Resume(c => c.wait == null ? c.frame < frameCount : c.wait is WaitForSeconds && Time.time >= c.until);
            LeanTween.Update(frameTime);
            Camera.SendVisibility();
            GUI.labels.Clear();
            Broadcast("OnGUI");
            DestroyPending();
            if (sceneToLoad != null) LoadScene();
            frameCount++;
        }

        static void LoadScene()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.persistent && go.transform.parent == null) toDestroy.Add(go);
            DestroyPending();
            LeanTween.cancelAll();
            sceneName = name;
            int first = objects.Count;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first))
                if (go.activeInHierarchy) ActivateOne(go);
            DestroyPending();
        }

        static void DestroyPending()
        {
            foreach (var timed in timedDestroy.Where(t => t.Item1 <= Time.time).ToList())
            {
                timedDestroy.Remove(timed);
                toDestroy.Add(timed.Item2);
            }
            while (toDestroy.Count > 0)
            {
                Object obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (!obj) continue;
                if (obj is GameObject go) DestroyTree(go);
                else if (obj is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
        }

        static void DestroyTree(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.transform.parent = null;
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            objects.Remove(go);
            coroutines.RemoveAll(c => c.owner.gameObject == go);
        }

        internal static void Activate(GameObject go)
        {
            ActivateOne(go);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        static void ActivateOne(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b) || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.onEnabled && b.gameObject.activeInHierarchy)
            {
                b.onEnabled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || !b.awoken) continue;
                coroutines.ForEach(r => { if (r.owner == b) r.done = true; });
                if (!b.onEnabled) continue;
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
        }

        static IEnumerable<MonoBehaviour> Live() =>
            objects.ToArray().Where(o => o.activeInHierarchy).SelectMany(o => o.components.ToArray()).OfType<MonoBehaviour>()
                .Where(b => b.awoken && b.enabled).ToList();

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Live())
            {
                if (b.started || !b.Alive || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                Send(b, "Start");
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (b.started && b.Alive && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
        }

        // host: an engine message to every object (OnApplicationPause, OnApplicationFocus)
        public static void SendToAll(string message, object argument)
        {
            foreach (MonoBehaviour b in Live()) Send(b, message, argument);
        }

        internal static void SendTo(GameObject go, string message, object argument)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour) Send(c, message, argument);
        }

        internal static void Send(Component target, string message, object argument = null)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                methods[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            // Besides the error log, which Unity also writes for an exception thrown by a message
            // method or coroutine, the stub keeps each exception in exceptions for the host.
            exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.owner.Alive && ready(c)) Step(c);
            coroutines.RemoveAll(c => c.done || !c.owner.Alive);
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Report(e);
                return;
            }
            c.wait = c.routine.Current;
            c.frame = frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}
