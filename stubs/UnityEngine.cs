// Stand-in for the Unity engine (UnityEngine), which can't be had here. It is not the engine: it
// holds only the members the game's scripts call, plus what a host needs to drive them (create
// objects, add components, run frames with Engine.RunFrames).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, null) || a.destroyed ? ReferenceEquals(b, null) || b.destroyed : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.scene.SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public string tag;
        public Transform transform = new Transform();

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            // Only Awake runs here; Unity also calls OnEnable when a component is added to an
            // active object.
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            component.Call("Awake");
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined in the project gives null in this stub, unlike Unity,
            // which throws.
            return scene.FirstOrDefault(g => g.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal void Call(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class MonoBehaviour : Component { }

    public class Transform
    {
        public Vector3 position;
        // Objects here have no parent, so the local position is the position.
        public Vector3 localPosition { get { return position; } set { position = value; } }
    }

    public class Material { public Color color; }

    public class MeshRenderer : Component { public Material material = new Material(); }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum RuntimePlatform { LinuxPlayer }

    public static class Application
    {
        private static string dataPath;
        // The current directory unless a host sets it.
        public static string persistentDataPath
        {
            get { return dataPath ?? Directory.GetCurrentDirectory(); }
            set { dataPath = value; }
        }
        public static int targetFrameRate;
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the host runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting and returns, so the process goes on, unlike a Unity player, which
        /// exits.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }
    }

    public static class Time
    {
        public static int frameCount;
        public static float time;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static float dpi = 96;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public static class Resources
    {
        // Reads Resources/<path>.json beside the program; null where there is none.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
    }

    /// <summary>
    /// The host's frame loop, as the engine runs it. Each frame calls Start once on each component
    /// not yet started, then Update on each, then advances Time by one frame at 60 frames a second.
    /// </summary>
    public static class Engine
    {
        public static void RunFrames(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                List<Component> components = GameObject.scene.SelectMany(g => g.components).ToList();
                foreach (Component c in components.Where(c => c != null && !c.started))
                {
                    c.started = true;
                    c.Call("Start");
                }
                foreach (Component c in components.Where(c => c != null))
                {
                    c.Call("Update");
                }
                Time.frameCount++;
                // Time advances by a fixed 1/60 s a frame, not by measured frame time as in Unity.
                Time.time += 1f / 60;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        private static Scene active = new Scene { name = "" };

        // Drops the objects of the scene before it, as the engine does.
        public static void LoadScene(string sceneName)
        {
            // The switch is immediate here and creates none of the scene's objects; Unity
            // completes LoadScene in the next frame.
            GameObject.scene.ForEach(g => { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); });
            GameObject.scene = new List<GameObject>();
            active = new Scene { name = sceneName };
        }

        public static Scene GetActiveScene() { return active; }
    }
}
