// Stand-in for the Unity engine, not Unity's own code: the player loop (frames, component messages,
// coroutines, mouse input, scene loading) and the static services the scripts call. Engine is the
// stand-in's own door for the host that plays the engine's part (example/, tests/); Unity has no such class.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly bool[] Mouse = new bool[3];
        private static readonly bool[] LastMouse = new bool[3];
        private static string pendingScene;
        private static bool inFrame;
        internal static int FrameCount;
        internal static double TimeNow;

        public static string SceneName { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>Clears every scene, object, input and time, for a fresh start.</summary>
        public static void Reset()
        {
            Objects.Clear();
            Coroutines.Clear();
            Scenes.Clear();
            Array.Clear(Mouse);
            Array.Clear(LastMouse);
            pendingScene = null;
            SceneName = null;
            QuitRequested = false;
            FrameCount = 0;
            TimeNow = 0;
            Time.deltaTime = 0f;
        }

        /// <summary>Registers the code that builds a scene, as a scene file in the build settings.</summary>
        public static void AddScene(string name, Action build) => Scenes[name] = build;

        /// <summary>Holds a mouse button (0 left, 1 right) down or up from the next frame on.</summary>
        public static void SetMouseButton(int button, bool down) => Mouse[button] = down;

        /// <summary>One frame: the input events, Start for new scripts, Update for active ones, the
        /// coroutines whose wait is over, and a scene load asked for during the frame.</summary>
        public static void RunFrame(float deltaTime, Action inputEvents = null)
        {
            inFrame = true;
            FrameCount++;
            TimeNow += deltaTime;
            Time.deltaTime = deltaTime;

            inputEvents?.Invoke();
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.Awoken && !behaviour.Started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Started = true;
                    behaviour.SendMessage("Start");
                }
            }
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.Started && behaviour.gameObject.activeInHierarchy) behaviour.SendMessage("Update");
            }
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                coroutine.Resume();
            }
            Coroutines.RemoveAll(c => c.Done);

            Array.Copy(Mouse, LastMouse, Mouse.Length);
            inFrame = false;
            if (pendingScene != null) Load();
        }

        internal static void LoadScene(string name)
        {
            if (!Scenes.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = name;
            if (!inFrame) Load();
        }

        private static void Load()
        {
            Objects.Clear();
            Coroutines.Clear();
            SceneName = pendingScene;
            pendingScene = null;
            Scenes[SceneName]();
        }

        internal static bool MouseDown(int button) => Mouse[button] && !LastMouse[button];
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        private Func<bool> ready;

        internal Coroutine(IEnumerator routine) => routines.Push(routine);

        internal bool Done { get; private set; }

        internal void Stop()
        {
            Done = true;
            routines.Clear();
        }

        internal void Resume()
        {
            if (!Done && ready()) Advance();
        }

        /// <summary>Runs the body (and the IEnumerators it yields, nested) up to its next wait.</summary>
        internal void Advance()
        {
            while (!Done && routines.Count > 0)
            {
                IEnumerator routine = routines.Peek();
                if (!routine.MoveNext())
                {
                    routines.Pop();
                    continue;
                }
                switch (routine.Current)
                {
                    case IEnumerator nested:
                        routines.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        double resumeAt = Engine.TimeNow + wait.Seconds - 1e-6;
                        ready = () => Engine.TimeNow >= resumeAt;
                        return;
                    case WaitUntil wait:
                        if (wait.Predicate()) continue;
                        ready = wait.Predicate;
                        return;
                    case Coroutine other:
                        if (other.Done) continue;
                        ready = () => other.Done;
                        return;
                    default:
                        int frame = Engine.FrameCount;
                        ready = () => Engine.FrameCount > frame;
                        return;
                }
            }
            Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> Predicate;

        public WaitUntil(Func<bool> predicate) => Predicate = predicate;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        public static bool GetMouseButton(int button) => Engine.Mouse[button];

        /// <summary>True only in the frame in which the button went down.</summary>
        public static bool GetMouseButtonDown(int button) => Engine.MouseDown(button);
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}
