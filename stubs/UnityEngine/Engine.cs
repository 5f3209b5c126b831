// A stand-in for the Unity engine: the host's side (scenes, frames, key presses) and the engine's
// static services. It draws nothing and makes no sound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// What the host program drives: it registers a builder per scene, loads one and runs frames.
    /// </summary>
    public static class Engine
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending;
        internal static int frame;
        // Scaled time since the start, which WaitForSeconds waits on.
        internal static double clock;

        public static List<GameObject> Objects { get; private set; } = new List<GameObject>();
        public static string SceneName { get; private set; }
        public static bool QuitRequested { get; set; }

        public static void Register(string scene, Action build)
        {
            scenes[scene] = build;
        }

        // The builder makes the objects and sets their fields; then the active ones get Awake.
        public static void Load(string scene)
        {
            pending = null;
            Objects = new List<GameObject>();
            SceneName = scene;
            scenes[scene]();
            foreach (MonoBehaviour b in Behaviours(Objects.ToArray())) b.Wake();
        }

        public static void Press(KeyCode key)
        {
            Input.down.Add(key);
        }

        public static void Frame(float dt)
        {
            frame++;
            Time.deltaTime = dt * Time.timeScale;
            clock += Time.deltaTime;
            AudioSettings.dspTime += dt;
            GameObject[] scene = Objects.ToArray();
            foreach (MonoBehaviour b in Behaviours(scene))
            {
                if (b.enabled && b.gameObject.activeInHierarchy) b.Tick();
            }
            foreach (MonoBehaviour b in Behaviours(scene)) b.StepCoroutines();
            Input.down.Clear();
            if (pending != null) Load(pending);
        }

        static MonoBehaviour[] Behaviours(GameObject[] scene)
        {
            return scene.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // max is never returned.
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) { return Math.Max(min, Math.Min(max, value)); }
        public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Physics2D
    {
        // The enabled colliders on active objects whose box holds the point, in scene order.
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Collider2D>())
                .Where(c => c.enabled && ((RectTransform)c.transform).Contains(point)).ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is swapped in at the end of the current frame.
        public static void LoadScene(string sceneName)
        {
            Engine.pending = sceneName;
        }
    }
}
