// Stand-in for Unity's static services (UnityEngine): Time, Debug, Application, Screen, Input,
// Resources, Cursor, Camera, SceneManager. Only the members src/ calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unlike Unity, where deltaTime is the measured duration of the last frame, this stub
        /// always returns the fixed Host.FrameTime.
        /// </summary>
        public static float deltaTime => Host.FrameTime;
        /// <summary>
        /// Unity's Time.time is the scaled time since startup, but here it is computed as
        /// frameCount times the fixed frame time. For example, 60 frames at 1/60 s gives 1.
        /// </summary>
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static void advance() { frameCount++; time = frameCount * Host.FrameTime; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Unity marks this message as an error in its console, but this stub writes it to standard
        /// output exactly as Log does.
        /// </summary>
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>Set by the player from --data or TCHAMP_DATA; defaults to ~/.tchamp.</summary>
        public static string persistentDataPath = Environment.GetEnvironmentVariable("TCHAMP_DATA") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tchamp");
        /// <summary>Set by the player from --streaming or TCHAMP_STREAMING; defaults to the repository's StreamingAssets.</summary>
        public static string streamingAssetsPath = Environment.GetEnvironmentVariable("TCHAMP_STREAMING") ?? repoStreaming();
        public static int targetFrameRate;

        static string repoStreaming()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "stubs")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                    return Path.Combine(d.FullName, "StreamingAssets");
            return Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        }

        public static void Quit()
        {
            // Unity's Quit shuts down the player, but this stub only prints "quit" and sets a flag
            // on Host.
            Console.WriteLine("quit");
            Host.quitRequested = true;
        }
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + " x " + height;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// Unity lists the resolutions the display supports. This stub returns the same fixed list
        /// of seven on every call.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 800, height = 600 }, new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1280, height = 1024 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }, new Resolution { width = 1920, height = 1200 },
            new Resolution { width = 2560, height = 1440 },
        };
        /// <summary>
        /// The mode argument is ignored here, so unlike Unity no fullscreen mode changes. Only the
        /// stored width and height are updated.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w; height = h;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Quote, Comma, Minus, Period, Slash,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete, KeypadEnter, UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    }

    public sealed class Gyroscope
    {
        public bool enabled;
    }

    /// <summary>The player sets what is held; a press (key or button down) lasts one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition = new Vector3(960, 540, 0);
        public static Vector2 mouseScrollDelta;
        public static Gyroscope gyro { get; } = new Gyroscope();

        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetMouseButton(int b) => buttons[b];
        public static bool GetMouseButtonDown(int b) => buttonsDown[b];
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;

        public static void press(KeyCode k) { if (held.Add(k)) down.Add(k); }
        public static void release(KeyCode k) => held.Remove(k);
        public static void button(int b, bool isDown)
        {
            if (isDown && !buttons[b]) buttonsDown[b] = true;
            buttons[b] = isDown;
        }
        public static void setAxis(string name, float v) => axes[name] = v;

        internal static void endFrame()
        {
            down.Clear();
            Array.Clear(buttonsDown);
            mouseScrollDelta = Vector2.zero;
        }
    }

    public enum CursorMode { Auto, ForceSoftware }
    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        /// <summary>
        /// This is an empty body, so unlike Unity the cursor image never changes.
        /// </summary>
        public static void SetCursor(Texture2D t, Vector2 hotspot, CursorMode mode) { }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>Rule 3: a blank prefab named after the path (missing art is blank).</summary>
        public static Object Load(string path)
        {
            // Unity returns null for a path with no asset. This stub never returns null: it
            // returns one cached blank object per path.
            if (!prefabs.TryGetValue(path, out var p)) prefabs[path] = p = new GameObject(path, true, true);
            return p;
        }

        /// <summary>
        /// This is a no-op and returns nothing, whereas Unity starts an unload and returns its
        /// operation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f, fieldOfView = 60f;
        static Camera mainCam;

        /// <summary>Rule 4: the scene's camera, made blank on first use.</summary>
        public static Camera main
        {
            get
            {
                if (mainCam == null || mainCam.gameObject.scene != Host.scene)
                    mainCam = Host.blankObject("Main Camera").AddComponent<Camera>();
                return mainCam;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Unlike Unity, this ignores the camera's rotation and perspective projection and
            // always maps as an unrotated orthographic view. The z coordinate is added to the
            // position as given.
            float h = orthographicSize * 2f, w = h * Screen.width / Screen.height;
            return transform.position + new Vector3((p.x / Screen.width - 0.5f) * w, (p.y / Screen.height - 0.5f) * h, p.z);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) => Host.LoadScene(name);
        public static void LoadScene(int index) => Host.LoadScene("#" + index);
    }
}
