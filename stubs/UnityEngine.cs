// Stand-in for the Unity engine (UnityEngine), not the engine itself: objects and components, time, logging,
// saved prefs, resources, downloads and the Android device, with only the members that the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static void DestroyImmediate(Object target)
        {
            if (target is GameObject gameObject)
            {
                GameObject.all.Remove(gameObject);
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            else if (target is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            target.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        // As in the engine, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            return Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        private static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
        }

        /// <summary>Awake runs when the object is first active; deactivating stops its coroutines.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                if (value) behaviour.Wake(); else behaviour.coroutines.Clear();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
            }
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeSelf && component is MonoBehaviour behaviour) behaviour.Wake();
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal bool IsLive => this != null && gameObject.activeSelf && enabled;

        /// <summary>
        /// Returns nothing here, where Unity's StartCoroutine returns the Coroutine it started.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            if (coroutine.Advance(0)) coroutines.Add(coroutine);
        }

        internal void Wake()
        {
            if (awake) return;
            awake = true;
            PlayerLoop.Send(this, "Awake");
        }

        internal void StepCoroutines(float deltaTime)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.Advance(deltaTime)) coroutines.Remove(coroutine);
            }
        }
    }

    /// <summary>A running coroutine: null waits a frame, WaitForSeconds its time, a WWW until it is done.</summary>
    public class Coroutine
    {
        private readonly IEnumerator routine;
        private float wait;
        private WWW download;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal bool Advance(float deltaTime)
        {
            if (download != null && !download.isDone) return true;
            if ((wait -= deltaTime) > 0) return true;
            try
            {
                if (!routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                PlayerLoop.LogException(e);
                return false;
            }
            download = routine.Current as WWW;
            wait = routine.Current is WaitForSeconds seconds ? seconds.seconds : 0;
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Prints to standard output with an "Error: " prefix, where Unity adds an error entry to
        /// its own log; tests search the console text for these lines.
        /// </summary>
        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>Kept in a file in persistentDataPath, so the values last from one launch to the next.</summary>
    public static class PlayerPrefs
    {
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Read().TryGetValue(key, out int value) ? value : defaultValue;
        }

        /// <summary>
        /// Writes the JSON file at once on every call, where Unity keeps prefs in its platform
        /// store and writes them on Save or at quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs));
        }

        private static Dictionary<string, int> Read()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath))
                : new Dictionary<string, int>();
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>Both settable by the host; the save folder defaults to SaveData under the working directory.</summary>
    public static class Application
    {
        private static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "SaveData");

        /// <summary>
        /// Settable here; in Unity it is read-only.
        /// </summary>
        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(dataPath).FullName; }
            set { dataPath = value; }
        }

        /// <summary>
        /// Settable here and set to LAN by default, where Unity reports the device's actual network
        /// state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>Loads Resources/&lt;path&gt;.* beside the assemblies; null when absent.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            // Any type other than AudioClip is read as a TextAsset, so asking for another asset
            // type gives null here, unlike Unity, which loads the stored type.
            Object asset = typeof(T) == typeof(AudioClip) ? new AudioClip() : new TextAsset { text = File.ReadAllText(file) };
            asset.name = Path.GetFileName(path);
            return asset as T;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object { }

    /// <summary>The speaker: logs what it plays.</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only logs the clip's name; Unity plays the sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("Playing sound " + clip.name);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
            Debug.Log(gameObject.name + " animation: " + name);
        }
    }

    public class CanvasRenderer : Component
    {
        private float alpha = 1f;

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }

        public float GetAlpha()
        {
            return alpha;
        }
    }

    public enum KeyCode { Escape }

    /// <summary>A key pressed through PlayerLoop.Press is down for one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    /// <summary>Downloads asynchronously: http(s) through HttpClient, file:// from disk. A bad URL ends in error.</summary>
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<byte[]> task;

        public WWW(string url)
        {
            task = Task.Run(() =>
            {
                Uri uri = new Uri(url);
                return uri.IsFile ? File.ReadAllBytesAsync(uri.LocalPath) : client.GetByteArrayAsync(uri);
            });
        }

        public bool isDone => task.IsCompleted;
        /// <summary>
        /// Jumps from 0 to 1, where Unity reports fractional progress.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => task.IsFaulted ? task.Exception.InnerException.Message : null;
        public byte[] bytes => task.IsCompletedSuccessfully ? task.Result : null;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
    }

    /// <summary>The Android device: the secure setting android_id answers this machine's own id.</summary>
    public class AndroidJavaObject
    {
        /// <summary>
        /// Ignores the method name and arguments and returns a new object, where Unity calls the
        /// named Java method.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            return (T)(object)new AndroidJavaObject();
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            // Only a call with android_id among its arguments gives a value, the text of
            // /etc/machine-id; every other call gives null.
            return (T)(object)(args.Contains("android_id") ? File.ReadAllText("/etc/machine-id").Trim() : null);
        }
    }
}
