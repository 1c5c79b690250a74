// Stand-in for the Unity engine (UnityEngine and its UI, Events, Networking and Addressables parts),
// with only the members that the plugin and the host call. No engine runs here: objects live in a
// plain list, Unity's messages (Awake, OnEnable, Start, FixedUpdate, OnDisable) are sent by name, and
// game time passes only when the host calls Time.Pass.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        internal virtual bool Alive => !destroyed;

        /// <summary>As in Unity, a destroyed object tests false.</summary>
        public static implicit operator bool(Object obj) => obj != null && obj.Alive;

        /// <summary>
        /// Copies a game object's hierarchy under parent. References into the copied hierarchy are
        /// pointed at the copies, and each UnityEvent starts empty, as runtime listeners are not copied.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            var copy = Copy(original as GameObject, copies);
            copy.name = original.name + "(Clone)";
            copy.transform.parent = parent;
            foreach (var component in copies.Values.OfType<Component>())
            {
                for (var type = component.GetType(); type != null; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(component);
                        if (value is Object reference && copies.TryGetValue(reference, out var mapped)) field.SetValue(component, mapped);
                        else if (value is UnityEvent) field.SetValue(component, new UnityEvent());
                    }
                }
            }
            return (T)(Object)copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name);
            copies[original] = copy;
            foreach (var component in original.components)
            {
                var clone = component.Clone();
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, copies).transform.parent = copy.transform;
            }
            return copy;
        }

        /// <summary>Destroys at once rather than at the end of the frame: nothing here has frames.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToList()) Destroy(child.gameObject);
                if (GameObject.live.Remove(gameObject))
                {
                    foreach (var component in gameObject.components) SendMessage(component, "OnDisable");
                }
                gameObject.transform.parent = null;
            }
            obj.destroyed = true;
        }

        /// <summary>Calls a Unity message on a component, private ones too, as the engine does.</summary>
        internal static void SendMessage(Component component, string message)
        {
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(component, null);
                    return;
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>The scene: every live object, in the order made.</summary>
        internal static readonly List<GameObject> live = new List<GameObject>();
        private static uint lastID;

        /// <summary>What stands for this object on the network.</summary>
        internal readonly uint id = ++lastID;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) : this(name, true) { }

        /// <summary>An object that is not live (from a bundle) gets no messages and is not found.</summary>
        internal GameObject(string name, bool isLive)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (isLive) live.Add(this);
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (live.Contains(this))
            {
                SendMessage(component, "Awake");
                SendMessage(component, "OnEnable");
            }
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => live.FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal override bool Alive => !destroyed && gameObject;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>Follows a "/" path of child names; null where one is missing.</summary>
        public Transform Find(string path)
        {
            var found = this;
            foreach (var name in path.Split('/'))
            {
                found = found.children.FirstOrDefault(child => child.gameObject.name == name);
                if (found == null) return null;
            }
            return found;
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime { get; } = 0.02f;

        /// <summary>
        /// Stand-in only: lets game time pass in fixed steps. Each step starts the live behaviours
        /// not yet started, runs FixedUpdate on each, then lets the sounds play on.
        /// </summary>
        public static void Pass(float seconds)
        {
            for (var step = 0; step < Math.Round(seconds / fixedDeltaTime); step++)
            {
                var behaviours = GameObject.live.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
                foreach (var behaviour in behaviours.Where(b => !b.started))
                {
                    behaviour.started = true;
                    if (behaviour) Object.SendMessage(behaviour, "Start");
                }
                foreach (var behaviour in behaviours)
                {
                    if (behaviour) Object.SendMessage(behaviour, "FixedUpdate");
                }
                AkSoundEngine.Advance(fixedDeltaTime);
            }
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>The maximum is excluded, as in Unity's int form.</summary>
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    /// <summary>Nothing here draws, so a color keeps nothing.</summary>
    public struct Color
    {
        public Color(float r, float g, float b, float a) { }
    }

    public class Sprite : Object { }

    /// <summary>
    /// A bundle here is plain text, one object a line: its path from the root, then the full names of
    /// the component types it carries.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly List<GameObject> roots = new List<GameObject>();

        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle();
            var objects = new Dictionary<string, GameObject>();
            foreach (var line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0))
            {
                var words = line.Split(' ');
                var slash = words[0].LastIndexOf('/');
                var obj = new GameObject(words[0].Substring(slash + 1), false);
                if (slash < 0) bundle.roots.Add(obj);
                else obj.transform.parent = objects[words[0].Substring(0, slash)].transform;
                objects[words[0]] = obj;
                foreach (var type in words.Skip(1)) obj.AddComponent(typeof(AssetBundle).Assembly.GetType(type, true));
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => roots.FirstOrDefault(root => root.name == name) as T;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public struct ColorBlock
    {
        public float colorMultiplier;
        public Color disabledColor, highlightedColor, normalColor, pressedColor, selectedColor;
    }

    public class Button : MonoBehaviour
    {
        public Graphic targetGraphic;
        public ColorBlock colors;
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>Set by the host: true while this game is the server.</summary>
        public static bool active { get; set; }
    }

    public class NetworkWriter
    {
        internal readonly BinaryWriter writer = new BinaryWriter(new MemoryStream());

        public void Write(string value) => writer.Write(value);

        internal byte[] ToArray() => ((MemoryStream)writer.BaseStream).ToArray();
    }

    public class NetworkReader
    {
        internal readonly BinaryReader reader;

        internal NetworkReader(byte[] bytes)
        {
            reader = new BinaryReader(new MemoryStream(bytes));
        }

        public string ReadString() => reader.ReadString();
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>The game's art is not here: a blank asset named by its key.</summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object, new() => new AsyncOperationHandle<T>(new T { name = key.ToString() });
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        internal AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion() => result;
    }
}
