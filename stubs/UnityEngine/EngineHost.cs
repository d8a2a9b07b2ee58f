// Stand-in for the Unity engine: the part of Unity's player that runs the scripts. The host (player/) registers
// a builder for each scene, loads the first one and runs frames of simulated time; this class does the rest as
// Unity does it: Awake/OnEnable when a component first becomes active, Start before its first Update,
// OnDisable on deactivation and destruction, coroutines, deferred Destroy and scene loads at the end of a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> Doomed = new List<KeyValuePair<Object, float>>();
        internal static readonly List<AsyncOperation> Loading = new List<AsyncOperation>();
        internal static string Pending;

        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, MethodInfo> Messages = new Dictionary<string, MethodInfo>();
        private static readonly List<Touch> Touches = new List<Touch>();
        private static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        private static int building;

        public static event Action<string> SceneLoaded;

        // The live root objects, the scene's and those kept across loads.
        public static List<GameObject> Scene { get { return new List<GameObject>(Roots); } }

        public static void AddScene(string name, Action build)
        {
            Scenes[name] = build;
        }

        public static void AddResource(string path, Object asset)
        {
            Resources.Assets[path] = asset;
        }

        // Takes an object out of the scene: it becomes an asset that Instantiate copies, as a prefab.
        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            Roots.Remove(go);
            return go;
        }

        public static void Touch(Vector2 position)
        {
            Touches.Add(new Touch { phase = TouchPhase.Began, position = position });
        }

        public static void Press(KeyCode key)
        {
            Keys.Add(key);
        }

        // Destroys every object, kept ones too, and starts time again: a new run of the player.
        public static void Reset()
        {
            foreach (GameObject go in Roots.ToArray()) Kill(go);
            Behaviours.Clear();
            Coroutines.Clear();
            Doomed.Clear();
            Loading.Clear();
            Scenes.Clear();
            Resources.Assets.Clear();
            Social.Achievements.Clear();
            Pending = null;
            SceneLoaded = null;
            Time.time = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
        }

        public static void LoadScene(string name)
        {
            Action build;
            if (!Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in Roots.ToArray())
            {
                if (!go.kept) Kill(go);
            }
            Loading.Clear();
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            foreach (GameObject go in Roots.ToArray())
            {
                if (go.activeInHierarchy) Activate(go);
            }
            if (SceneLoaded != null) SceneLoaded(name);
        }

        // One frame: Start where due, then the host's input (clicks, as Unity's event system gives them), Update,
        // coroutines, and at the end what was destroyed or loaded.
        public static void Frame(float seconds, Action input = null)
        {
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.touches = Touches.ToArray();
            Input.keys = new HashSet<KeyCode>(Keys);
            Touches.Clear();
            Keys.Clear();

            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.live && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            if (input != null) input();
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.live && mb.started) Send(mb, "Update");
            }
            foreach (Coroutine c in Coroutines.ToArray())
            {
                c.Resume();
            }

            foreach (KeyValuePair<Object, float> doomed in Doomed.ToArray())
            {
                if (doomed.Value > Time.time) continue;
                Doomed.Remove(doomed);
                Kill(doomed.Key);
            }
            foreach (AsyncOperation op in Loading.ToArray())
            {
                if (op.allowSceneActivation) Pending = op.Finish();
            }
            Input.touches = new Touch[0];
            Input.keys.Clear();
            if (Pending != null)
            {
                string scene = Pending;
                Pending = null;
                LoadScene(scene);
            }
        }

        // Every component of type T on an object active in the hierarchy, in hierarchy order.
        internal static List<T> Active<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Roots.ToArray()) Collect(go, found);
            return found;
        }

        private static void Collect<T>(GameObject go, List<T> found) where T : Component
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components)
            {
                if (c is T t) found.Add(t);
            }
            foreach (Transform child in go.transform.children) Collect(child.gameObject, found);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (building > 0 || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awake)
            {
                mb.awake = true;
                Send(mb, "Awake");
            }
            if (!mb.live && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Switch(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Disable(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.live) return;
            mb.live = false;
            Stop(mb);
            Send(mb, "OnDisable");
        }

        // Destroys an object with its children, or one component.
        private static void Kill(Object target)
        {
            Component component = target as Component;
            if (target.destroyed) return;
            if (component != null && !(component is Transform))
            {
                if (component is MonoBehaviour mb)
                {
                    Disable(mb);
                    Behaviours.Remove(mb);
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            GameObject go = component == null ? (GameObject)target : component.gameObject;
            if (go.activeInHierarchy) Deactivate(go);
            if (go.transform.up == null) Roots.Remove(go);
            else go.transform.up.children.Remove(go.transform);
            Mark(go);
        }

        private static void Mark(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    Behaviours.Remove(mb);
                    Stop(mb);
                }
            }
            foreach (Transform child in go.transform.children) Mark(child.gameObject);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return c;
            }
            Coroutines.Add(c);
            c.Next();
            return c;
        }

        private static void Stop(MonoBehaviour owner)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, owner)) c.Stop();
            }
        }

        // Calls a message (Awake, Start, Update...) the way Unity does: any visibility, and an exception is logged.
        private static void Send(MonoBehaviour mb, string message)
        {
            string key = mb.GetType().FullName + "." + message;
            MethodInfo method;
            if (!Messages.TryGetValue(key, out method))
            {
                for (Type t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                Messages[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // Instantiate: a copy of the object and its children, their components' fields copied and any reference
        // into the copied tree pointed at the copy.
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy;
            building++;
            try
            {
                copy = Copy(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                }
                if (parent != null) copy.transform.SetParent(parent, false);
            }
            finally
            {
                building--;
            }
            if (copy.activeInHierarchy) Activate(copy);
            return copy;
        }

        private static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            foreach (Component c in source.components)
            {
                if (!(c is Transform)) map[c] = copy.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                // Every instance field declared below Behaviour is copied, private and unmarked
                // ones too, unlike Unity, which copies only serialized fields and leaves the rest
                // at their initial values.
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(from);
                    // A UnityEvent field gets a new, empty event, so listeners on the original are
                    // not carried over, unlike Unity, which copies an event's persistent listeners
                    // to the clone.
                    if (value is UnityEventBase) value = Activator.CreateInstance(field.FieldType);
                    else if (value is Object[] items)
                    {
                        Array copies = Array.CreateInstance(field.FieldType.GetElementType(), items.Length);
                        for (int i = 0; i < items.Length; i++) copies.SetValue(Mapped(items[i], map), i);
                        value = copies;
                    }
                    else if (value is Object o) value = Mapped(o, map);
                    field.SetValue(to, value);
                }
            }
        }

        private static Object Mapped(Object o, Dictionary<Object, Object> map)
        {
            Object mapped;
            return (object)o != null && map.TryGetValue(o, out mapped) ? mapped : o;
        }
    }
}
