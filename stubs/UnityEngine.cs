// Stand-in for the Unity engine: objects and their lifecycle, the transform hierarchy, scenes, input,
// saved prefs and the small UI and rendering parts the game's scripts call. Host is the engine's
// own side: example/ and the tests register the scenes with it and run the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        private static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (object)a == null || (object)b == null ? Alive(a) == Alive(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        // Takes effect at the end of the frame, as in the engine.
        public static void Destroy(Object o) => Host.doomed.Add((GameObject)o);

        // Copies the object with its children and components; references inside the copy point at the copy.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(map);
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                        if (v is Object[] array)
                        {
                            var copied = (Object[])array.Clone();
                            for (int i = 0; i < copied.Length; i++) if ((object)copied[i] != null && map.TryGetValue(copied[i], out mapped)) copied[i] = mapped;
                            f.SetValue(c, copied);
                        }
                    }
            copy.transform.Attach(parent);
            Host.Awaken();
            return copy;
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This stub only sets the flag: unlike Unity, no OnEnable or OnDisable runs, and a first
        /// activation wakes behaviours only at the next load, frame or Instantiate rather than at
        /// once.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Unity runs Awake inside AddComponent on an active object; here Awake waits for the next
        /// Awaken.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => Add(new T());

        private T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            return component;
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { layer = layer, active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component c in components.Skip(1))
            {
                // MemberwiseClone copies every field, serialized or not, and the copy shares lists
                // and other references that are not engine objects; Unity's Instantiate copies
                // serialized data only.
                Component clone = c.Clone();
                if (clone is MonoBehaviour b) b.awoken = b.started = false;
                map[c] = copy.Add(clone);
            }
            foreach (Transform child in transform.children) child.gameObject.Copy(map).transform.Attach(copy.transform);
            return copy;
        }

        internal void Kill()
        {
            if (destroyed) return;
            destroyed = true;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Kill();
            foreach (Component c in components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b && b.awoken) b.Call("OnDestroy");
            }
            transform.Attach(null);
            Host.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 up => rotation * Vector3.up;

        public Vector3 position
        {
            // Unlike Unity, these world poses carry no scale.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        // Keeps the world pose.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Attach(newParent);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }
    }

    public static class Host
    {
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static float frameTime = 1f / 60f;
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<(MonoBehaviour behaviour, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static int sceneToLoad = -1;

        // Unloads every object, builds the scene of that build index and wakes it.
        public static void Load(int buildIndex)
        {
            sceneToLoad = -1;
            foreach (GameObject g in objects.ToArray()) g.Kill();
            invokes.Clear();
            scenes[buildIndex]();
            Awaken();
        }

        // One frame with the pointer pressed or not.
        public static void Frame(bool pressed)
        {
            Time.time += frameTime;
            Input.Next(pressed);
            Awaken();
            foreach (MonoBehaviour b in Live().Where(b => !b.started).ToArray())
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in Live().Where(b => b.started).ToArray()) if (b) b.Call("Update");
            foreach (var i in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(i);
                if (i.behaviour) i.behaviour.Call(i.method);
            }
            foreach (GameObject g in doomed) g.Kill();
            doomed.Clear();
            if (sceneToLoad >= 0) Load(sceneToLoad);
        }

        internal static void Awaken()
        {
            foreach (MonoBehaviour b in Live().Where(b => !b.awoken).ToArray())
            {
                b.awoken = true;
                b.Call("Awake");
            }
        }

        private static IEnumerable<MonoBehaviour> Live() => objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>());
    }

    public static class Application
    {
        public static bool quitRequested;
        /// <summary>
        /// Unity ends the player; here it only sets the flag that Program's input loop checks.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        private static bool held, down, up;

        internal static void Next(bool pressed)
        {
            down = pressed && !held;
            up = !pressed && held;
            held = pressed;
        }

        /// <summary>
        /// The button number is ignored and every button reads the one pointer, unlike Unity, which
        /// tracks each button separately.
        /// </summary>
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonDown(int button) => down;
        public static bool GetMouseButtonUp(int button) => up;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public static class Time
    {
        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Kept in a file of key=value lines, so a restart keeps them.
    public static class PlayerPrefs
    {
        public static string path = "playerprefs.txt";

        public static int GetInt(string key) => Read().TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }

        private static Dictionary<string, int> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }

    public struct Color
    {
        public float r, g, b, a;
        public static readonly Color green = new Color { g = 1, a = 1 };
    }

    // Editor drawing: nothing at run time.
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    public class MeshRenderer : Component
    {
        public Material[] materials;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.sceneToLoad = sceneBuildIndex;
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        /// <summary>
        /// Unlike Unity's Slider, the value is not clamped to the slider's range.
        /// </summary>
        public float value;
    }
}
