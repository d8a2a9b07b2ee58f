// Stand-in for the Unity engine: time, logging, PlayerPrefs, Application, input, camera and 2D physics,
// resources and JsonUtility. Time is simulated by the host's frames; the log goes to standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    // Kept in PlayerPrefs.json under Application.persistentDataPath, written at every change.
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
        }

        private static Store store;
        private static string file;

        private static Store Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != file)
                {
                    file = path;
                    store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        public static bool HasKey(string key)
        {
            return Prefs.Strings.ContainsKey(key) || Prefs.Floats.ContainsKey(key) || Prefs.Ints.ContainsKey(key);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Prefs.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float value;
            return Prefs.Floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Prefs.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Prefs.Strings[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Prefs.Floats[key] = value;
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Prefs.Ints[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonConvert.SerializeObject(Prefs));
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // Set by the host before the first script runs.
        public static string persistentDataPath { get; set; } = ".";

        public static string version { get; set; } = "1.2.7";

        public static string productName { get; set; } = "PictureHunt";

        public static RuntimePlatform platform
        {
            get
            {
                // Only the three desktop values can come back here, chosen from the host's
                // operating system, so branches for IPhonePlayer or Android never run under this
                // stub, unlike Unity, which reports the platform the player runs on.
                return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static NetworkReachability internetReachability
        {
            // Any available network gives ReachableViaLocalAreaNetwork and
            // ReachableViaCarrierDataNetwork never comes back, unlike Unity, which tells the two
            // apart.
            get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public enum KeyCode
    {
        Escape
    }

    // What the host fed in for this frame (EngineHost.Touch, EngineHost.Press).
    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Touch[] touches { get; internal set; } = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }
    }

    // The screen maps to the world one to one.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            // The first active camera is taken whatever its tag, unlike Unity, which returns the
            // first enabled camera tagged MainCamera.
            get { return EngineHost.Active<Camera>().Find(c => true); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics2D
    {
        // A point query (the scripts cast with direction zero): the active box that holds the point, the deepest
        // in the hierarchy first.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            RaycastHit2D hit = new RaycastHit2D();
            int best = -1;
            foreach (BoxCollider2D box in EngineHost.Active<BoxCollider2D>())
            {
                Vector3 centre = box.transform.position;
                // The box is tested at its transform's position with its size as is, and direction
                // is ignored; Unity also applies the transform's scale and rotation and casts
                // along the direction.
                if (Math.Abs(origin.x - centre.x) > box.size.x / 2 || Math.Abs(origin.y - centre.y) > box.size.y / 2) continue;
                int depth = 0;
                for (Transform t = box.transform; t.parent != null; t = t.parent) depth++;
                if (depth > best)
                {
                    best = depth;
                    hit.collider = box;
                }
            }
            return hit;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            return Assets.TryGetValue(path, out asset) ? asset : null;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            // Newtonsoft also writes public properties here, unlike Unity's JsonUtility, which
            // writes only serializable fields.
            return JsonConvert.SerializeObject(obj);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }
}
