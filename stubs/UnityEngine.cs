// A plain stand-in for the Unity engine, so that the game's scripts build and run without Unity.
// It is not Unity's code: it holds only what the scripts, the example and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped in this stub; Unity keeps it and shows it above the field in
        /// the inspector.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public enum KeyCode { Space }

    public class GameObject
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// In this stub only the flag changes, while Unity would also call OnEnable or OnDisable
        /// and stop the object's coroutines.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = new Quaternion(N.Quaternion.Identity);
    }

    public class MonoBehaviour : Component
    {
        public bool enabled = true;
        internal bool started;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.components.OfType<T>().FirstOrDefault();

        public void StartCoroutine(IEnumerator routine) => Engine.Start(routine);

        internal void Call(string name) =>
            GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.CreateDelegate<Action>(this)();
    }

    /// <summary>The engine's part that the example plays: the loaded scene, its frames and its coroutines.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static double time;
        static int frame;
        internal static int activeScene;

        class Routine
        {
            public IEnumerator body;
            public int frame;
            public double until;
        }

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>
        /// Loads at once, inside the calling frame, and the dropped objects get no OnDestroy call;
        /// Unity's LoadScene finishes loading in the next frame.
        /// </summary>
        internal static void Load(int buildIndex)
        {
            objects.Clear();
            routines.Clear();
            activeScene = buildIndex;
            scenes[buildIndex]();
        }

        internal static void Start(IEnumerator body)
        {
            var routine = new Routine { body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = frame;
            routine.until = routine.body.Current is WaitForSeconds wait ? time + wait.seconds : 0;
        }

        /// <summary>Runs one frame of deltaTime seconds in which the given keys went down.</summary>
        public static void Frame(float deltaTime, params KeyCode[] keysDown)
        {
            frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            Input.keysDown = keysDown;
            var behaviours = objects.Where(o => o.activeSelf).SelectMany(o => o.components)
                .OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours) behaviour.Call("Update");
            foreach (var routine in routines.Where(r => r.frame < frame && time >= r.until).ToList()) Step(routine);
            Input.keysDown = Array.Empty<KeyCode>();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static KeyCode[] keysDown = Array.Empty<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        // No browser opens here: the address is written out instead.
        public static void OpenURL(string url) => Console.WriteLine(url);
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public float speed = 1f;

        /// <summary>
        /// The stub keeps a trigger as a bool that stays true until it is set again, since no
        /// controller consumes it the way Unity's transitions do.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;

        public void SetBool(string name, bool value) => parameters[name] = value;

        public bool GetBool(string name) => parameters.GetValueOrDefault(name);
    }

    /// <summary>
    /// Has no alpha channel, unlike Unity's Color.
    /// </summary>
    public readonly record struct Color(float r, float g, float b)
    {
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color white => new Color(1, 1, 1);
    }

#pragma warning disable CS0660, CS0661 // Equals stays the struct's own
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }

        internal N.Vector3 Numeric => new N.Vector3(x, y, z);

        public static Vector3 zero => default;

        /// <summary>
        /// Only an exactly zero vector gives zero in this stub, while Unity also returns zero for
        /// vectors shorter than a tiny threshold.
        /// </summary>
        public Vector3 normalized => this == zero ? zero : new Vector3(N.Vector3.Normalize(Numeric));

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.Numeric - b.Numeric);

        /// <summary>
        /// Compares exactly, while Unity's == treats vectors within a tiny distance of each other
        /// as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.Numeric == b.Numeric;

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a.Numeric, b.Numeric);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            if (distance <= maxDistanceDelta) return target;
            return new Vector3(current.Numeric + (target.Numeric - current.Numeric) * (maxDistanceDelta / distance));
        }
    }
#pragma warning restore CS0660, CS0661

    public struct Quaternion
    {
        internal readonly N.Quaternion value;

        internal Quaternion(N.Quaternion value) => this.value = value;

        /// <summary>The rotation that turns +Z towards forward, with Y up.</summary>
        public static Quaternion LookRotation(Vector3 forward) =>
            new Quaternion(N.Quaternion.CreateFromYawPitchRoll(MathF.Atan2(forward.x, forward.z),
                MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)), 0));

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            new Quaternion(N.Quaternion.Slerp(a.value, b.value, Math.Clamp(t, 0f, 1f)));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Removes every object of the scene, with its coroutines, and builds the scene of that build index again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
    }
}

namespace UnityEngine.UI
{
    public class Button : Component { }
}
