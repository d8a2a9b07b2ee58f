// Stand-in for the Unity engine (UnityEngine.dll): the object model. A plain engine written from the calls
// the game's scripts make; EngineHost.cs runs it (lifecycle, frames, scenes) for the host, which is player/.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : (object)a == (object)b;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Anything that is neither a GameObject nor a Component fails this cast, unlike Unity,
            // which can clone any Object, such as a texture.
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = EngineHost.Clone(source, parent);
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.GetComponent(original.GetType());
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            EngineHost.Doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // Called on a child, this marks its whole root as kept, unlike Unity, which accepts
            // only root objects.
            go.transform.root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in EngineHost.Active<Component>())
            {
                if (c is T found) return found;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, asset;
        private bool self = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform, unlike Unity, which gives a new GameObject a
            // plain Transform.
            components.Add(new RectTransform { gameObject = this });
            EngineHost.Roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return self; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && self && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            EngineHost.Switch(this, was);
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineHost.Behaviours.Add(mb);
                EngineHost.Wake(mb);
            }
            return c;
        }

        public static GameObject Find(string name)
        {
            foreach (Transform t in EngineHost.Active<Transform>())
            {
                // Only an exact name matches, unlike Unity, where a name with '/' is followed as a
                // path.
                if (t.name == name) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, live, started;

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return EngineHost.Start(this, routine);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform up;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion rotation { get; set; } = Quaternion.identity;

        /// <summary>
        /// Positions just add up the parent chain, ignoring parents' rotation and scale, unlike
        /// Unity: a parent at (1,0,0) with scale 2 and a child at local (1,0,0) gives (2,0,0) here,
        /// (3,0,0) in Unity.
        /// </summary>
        public Vector3 position
        {
            get { return up == null ? localPosition : up.position + localPosition; }
            set { localPosition = up == null ? value : value - up.position; }
        }

        public Transform parent
        {
            get { return up; }
            set { SetParent(value); }
        }

        public Transform root { get { return up == null ? this : up.root; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform FindChild(string n)
        {
            Transform found = this;
            foreach (string part in n.Split('/'))
            {
                found = found == null ? null : found.children.Find(c => c.name == part);
            }
            return found;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (up == null) EngineHost.Roots.Remove(gameObject); else up.children.Remove(this);
            up = p;
            if (up == null) EngineHost.Roots.Add(gameObject); else up.children.Add(this);
            if (worldPositionStays) position = world;
            EngineHost.Switch(gameObject, was);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
