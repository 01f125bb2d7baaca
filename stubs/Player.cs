// Stand-in for Unity's player: the player loop (Awake, Start, Update, coroutines, OnGUI, OnDestroy, OnLevelWasLoaded),
// simulated time, Application's paths and LoadLevel, and the device that the host sets (Screen, Input).
// The host (example/) boots it, registers the scenes that it builds, and steps it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a simulated player loop: the host boots it, registers scene builders by name, then
    /// calls Frame once per frame, which starts new scripts, runs Update, steps coroutines, runs
    /// OnGUI, handles a pending level load and advances time.
    /// </summary>
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        internal static string pendingLevel;

        // a new player: nothing in the scene, time at zero, the app's sandbox folder (Documents made, as on the device)
        public static void Boot(string pSandbox)
        {
            objects.Clear();
            _coroutines.Clear();
            _scenes.Clear();
            pendingLevel = null;
            Time.time = 0;
            Time.frameCount = 0;
            Application.targetFrameRate = -1;
            Input.touches = new Touch[0];
            Input.acceleration = new Vector3(0, 0, -1);
            Application.sandbox = Path.GetFullPath(pSandbox).TrimEnd('/');
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        public static void AddScene(string pName, Action pBuild)
        {
            _scenes.Add(new KeyValuePair<string, Action>(pName, pBuild));
        }

        // a template outside the scene; parts parented to it before their scripts are added stay outside too
        public static GameObject Prefab(string pName)
        {
            GameObject go = new GameObject(pName);
            go.isPrefab = true;
            return go;
        }

        public static void Frame()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && IsLive(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && IsLive(b))
                {
                    Call(b, "Update");
                }
            }
            ResumeCoroutines();
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && IsLive(b))
                {
                    Call(b, "OnGUI");
                }
            }
            if (pendingLevel != null)
            {
                LoadLevel();
            }
            Time.frameCount++;
            Time.time += Time.deltaTime;
        }

        internal static List<GameObject> Live()
        {
            return objects.FindAll(go => go.inScene);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject go in Live())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b)
                    {
                        found.Add(b);
                    }
                }
            }
            return found;
        }

        private static bool IsLive(Component c)
        {
            return !c.destroyed && c.gameObject.inScene && c.gameObject.activeInHierarchy;
        }

        // a callback that throws is logged and the loop goes on, as in Unity
        internal static void Call(Component c, string pMethod, params object[] pArgs)
        {
            MethodInfo method = FindMethod(c.GetType(), pMethod, pArgs.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(c, pArgs);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type pType, string pName, int pArgCount)
        {
            string key = pType.FullName + "." + pName + "/" + pArgCount;
            MethodInfo found;
            if (!_methods.TryGetValue(key, out found))
            {
                for (Type t = pType; found == null && t != null && t != typeof(Component); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == pName && m.GetParameters().Length == pArgCount && !m.IsAbstract)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                _methods[key] = found;
            }
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            Coroutine co = new Coroutine(pOwner, pRoutine);
            Step(co);
            if (!co.done)
            {
                _coroutines.Add(co);
            }
            return co;
        }

        private static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
                co.done = true;
                return;
            }
            co.waitFor = co.routine.Current;
            co.frame = Time.frameCount;
            WaitForSeconds wait = co.waitFor as WaitForSeconds;
            co.resumeAt = wait == null ? 0 : Time.time + wait.seconds;
        }

        private static void ResumeCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                Coroutine inner = co.waitFor as Coroutine;
                bool ready = inner != null ? inner.done : co.waitFor is WaitForSeconds ? Time.time >= co.resumeAt : Time.frameCount > co.frame;
                if (ready)
                {
                    Step(co);
                }
            }
            _coroutines.RemoveAll(co => co.done);
        }

        // a script destroyed or deactivated loses its coroutines, as in Unity
        internal static void StopCoroutines(Object pTarget)
        {
            foreach (Coroutine co in _coroutines)
            {
                for (Transform t = co.owner.transform; !ReferenceEquals(t, null); t = t.parent)
                {
                    if (ReferenceEquals(co.owner, pTarget) || ReferenceEquals(t.gameObject, pTarget))
                    {
                        co.done = true;
                    }
                }
            }
        }

        // destroys what was not kept, builds the scene registered under that name, then OnLevelWasLoaded
        private static void LoadLevel()
        {
            string name = pendingLevel;
            pendingLevel = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.kept && go.inScene)
                {
                    Object.Destroy(go);
                }
            }
            objects.RemoveAll(go => !go.inScene);
            int index = _scenes.FindIndex(scene => scene.Key == name);
            // A name that was never registered gives index -1 and this line throws, unlike Unity,
            // which logs an error and loads nothing.
            _scenes[index].Value();
            foreach (MonoBehaviour b in Behaviours())
            {
                Call(b, "OnLevelWasLoaded", index);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float pSeconds)
        {
            seconds = pSeconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object waitFor;
        internal int frame;
        internal float resumeAt;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            owner = pOwner;
            routine = pRoutine;
        }
    }

    public static class Time
    {
        internal static int frameCount;

        public static float time { get; internal set; }

        public static float deltaTime
        {
            // Fixed step of 1/targetFrameRate, or 1/30 when no rate is set (about 0.0333 s),
            // unlike Unity, which measures the real time between frames.
            get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); }
        }

        public static float realtimeSinceStartup
        {
            // Simulated time, the same as Time.time, unlike Unity, which reports real elapsed
            // time.
            get { return time; }
        }
    }

    public static class Application
    {
        internal static string sandbox;

        public static int targetFrameRate = -1;

        public static bool isEditor
        {
            // Always false in this stub; Unity gives true when running in the editor.
            get { return false; }
        }

        public static string persistentDataPath
        {
            get { return sandbox + "/Documents"; }
        }

        public static string temporaryCachePath
        {
            get { return sandbox + "/Library/Caches"; }
        }

        public static string dataPath
        {
            get { return sandbox + "/Data"; }
        }

        // done at the end of the frame, as in Unity
        public static void LoadLevel(string name)
        {
            Player.pendingLevel = name;
        }
    }

    public enum ScreenOrientation
    {
        Portrait,
        LandscapeLeft
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    // set by the host
    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum DeviceOrientation
    {
        Unknown,
        LandscapeLeft,
        LandscapeRight
    }

    // set by the host
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Vector3 acceleration = new Vector3(0, 0, -1);
        public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class GUI
    {
        public static Color color = Color.white;

        /// <summary>
        /// Draws nothing in this stub; Unity draws the texture during OnGUI.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    // reads the Resources files shipped beside the program
    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only .txt files load, always as a TextAsset; Unity's Resources.Load also loads other
            // asset types.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }
}
