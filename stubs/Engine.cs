// Stand-in for the Unity engine: the player loop, time, input, Random, Mathf and Debug. Not Unity; only what this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: it calls Frame once a frame, and ClearScene to load an empty scene.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frameCount;

        /// <summary>
        /// One frame: Start for behaviours that have not started, then Update, the coroutines, LateUpdate,
        /// and the playing audio moves on by deltaTime.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            CallStarted("Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(c);
                else if (c.frame < frameCount && !c.routine.MoveNext())
                    coroutines.Remove(c);
            CallStarted("LateUpdate");
            AudioSource.Advance(deltaTime);
            Input.down.Clear();
        }

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad; no key is held in the new scene.</summary>
        public static void ClearScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent is null && !go.keep)
                    Object.Destroy(go);
            Input.held.Clear();
        }

        static void CallStarted(string name)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
                if (behaviour.started && behaviour.isActiveAndEnabled)
                    Call(behaviour, name);
        }

        // Runs to the first yield at once, then resumes once a frame from the next frame on.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine, frame = frameCount };
            if (routine.MoveNext())
                coroutines.Add(c);
            return c;
        }

        // Lifecycle methods are found by name, the most derived first, private ones of base classes included.
        internal static void Call(MonoBehaviour behaviour, string name)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                methods[(type, name)] = method;
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None, Alpha1, Alpha2, D, F, J, K, LeftArrow, DownArrow, UpArrow, RightArrow, LeftAlt, RightAlt }

    /// <summary>Answers from the keys the host holds and has pressed in this frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static void Press(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void Release(KeyCode key) => held.Remove(key);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static float value => (float)random.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Abs(float f) => Math.Abs(f);
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
