// Stand-in for the Unity engine: the frame loop that the start (Player/) drives, message calls,
// Time, Input, Application, Screen, Debug, Gizmos and the attributes the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What Unity's player loop does each frame (stand-in only: the start calls it).</summary>
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<Object> destroyQueue = new List<Object>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Roots => roots.ToList();

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of an assembly, BeforeSceneLoad first.</summary>
        public static void RunInitializers(Assembly assembly)
        {
            var list = assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null);
            foreach (var (m, _) in list.OrderBy(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1))
                m.Invoke(null, null);
        }

        /// <summary>One frame: scene loads, Start, Update, animation and audio, LateUpdate, then the frame's destroys.</summary>
        public static void Step(float deltaTime)
        {
            Input.NextFrame();
            SceneManagement.SceneManager.Process();
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            var list = behaviours.ToList();
            foreach (var b in list)
                if (b is MonoBehaviour mb && mb.live && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            foreach (var b in list)
                if (b.live && b is MonoBehaviour mb && mb.started) Send(mb, "Update");
            foreach (var b in list)
                if (b.live) b.Tick(deltaTime);
            foreach (var b in list)
                if (b.live && b is MonoBehaviour mb && mb.started) Send(mb, "LateUpdate");
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                Object.DestroyImmediate(obj);
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>Calls a message method (public or not, declared anywhere up the class chain) if the behaviour has it.</summary>
        internal static void Send(MonoBehaviour target, string name)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = method;
            }
            if (method == null || target.destroyed) return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime, time, timeScale = 1;
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only these keys exist, numbered from 0, so their int values differ from Unity's, where A
        /// is 97.
        /// </summary>
        A, D, J, S, Space, LeftArrow, RightArrow, DownArrow, Escape, F10,
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static List<(KeyCode key, bool press)> pending = new List<(KeyCode, bool)>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        /// <summary>Stand-in only: a key goes down or up at the start of the next frame.</summary>
        public static void SetKey(KeyCode key, bool press) => pending.Add((key, press));

        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var (key, press) in pending)
                if (press ? held.Add(key) : held.Remove(key))
                    (press ? down : up).Add(key);
            pending.Clear();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed here; Unity reads the version from the project's player settings.
        /// </summary>
        public static string version = "1.0";
        /// <summary>Set by Quit: the start ends the run.</summary>
        public static bool quitRequested;
        /// <summary>The save folder: the GAME_SAVE_DIR setting, else ./save.</summary>
        public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save").FullName;
        public static void Quit() => quitRequested = true;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable sizes; Unity's are read-only and report the real screen.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static bool fullScreen;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("Log: " + message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Gizmos draw nothing here; in Unity they draw in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }
    /// <summary>
    /// These attributes drop their arguments, whereas Unity's keep them as fields such as tooltip,
    /// height, min and max.
    /// </summary>
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) => this.loadType = loadType;
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
