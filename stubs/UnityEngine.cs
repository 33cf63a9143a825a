// A plain stand-in for Unity, not Unity: only the members that src/Manager.cs and the example call,
// and Engine, which does the engine's loop (Start once, then frames of a fixed game-time step).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeFieldAttribute : System.Attribute { }

    public readonly record struct Color(float r, float g, float b, float a = 1f)
    {
        public static Color red => new(1f, 0f, 0f);
        public static Color green => new(0f, 1f, 0f);
        public static Color blue => new(0f, 0f, 1f);
        public static Color yellow => new(1f, 0.92f, 0.016f);
        public static Color magenta => new(1f, 0f, 1f);
        public static Color white => new(1f, 1f, 1f);
    }

    public static class Random
    {
        static System.Random generator = new();
        public static void InitState(int seed) => generator = new System.Random(seed);
        /// <summary>
        /// Never returns maxInclusive, since NextDouble stays below 1; Unity's float Range can
        /// return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class GameObject
    {
        public readonly string name;
        public readonly Transform transform;
        readonly List<Component> components = new();

        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            parent?.children.Add(transform);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)components.Find(c => c is T);
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);
        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal Engine engine;
        readonly List<(IEnumerator routine, float wake)> waiting = new();

        // Runs the routine to its first yield at once, as Unity does.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                waiting.Add((routine, engine.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f)));
        }

        internal void Frame()
        {
            // Due routines resume here before Update, whereas Unity resumes yield-null and
            // WaitForSeconds coroutines after Update.
            var due = waiting.FindAll(w => w.wake <= engine.time);
            waiting.RemoveAll(w => w.wake <= engine.time);
            foreach (var (routine, _) in due) StartCoroutine(routine);
            Send("Update");
        }

        // Start and Update may be private: the engine calls them by name.
        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Engine
    {
        public const float step = 0.02f;
        long frames;
        readonly List<MonoBehaviour> behaviours = new();

        public float time => frames * step;

        public void Start(MonoBehaviour behaviour)
        {
            behaviour.engine = this;
            behaviours.Add(behaviour);
            behaviour.Send("Start");
        }

        public void Frame()
        {
            frames++;
            foreach (var behaviour in behaviours) behaviour.Frame();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Behaviour { }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class Slider : Behaviour
    {
        public float minValue, maxValue = 1f;
        float current;
        public float value { get => current; set => current = System.Math.Clamp(value, minValue, maxValue); }
    }
}
