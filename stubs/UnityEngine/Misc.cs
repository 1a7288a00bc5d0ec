// Stand-in for the Unity engine (UnityEngine): Time, Debug, Application, Screen, SystemInfo, Random,
// Input, Camera and the GUI label that the scripts touch.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The fixed step the stand-in's frame loop advances by.</summary>
        private const float FrameStep = 1f / 30f;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
            // Real time advances by the same fixed 1/30 s each frame rather than by the wall clock
            // as in Unity, and unlike deltaTime it ignores timeScale.
            realtimeSinceStartup += FrameStep;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = time = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }

    /// <summary>Writes each message as one line to Console.Out.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            string trace = exception.StackTrace == null ? "" : " " + exception.StackTrace.Split('\n')[0].Trim();
            Write("Exception: ", exception.GetType().Name + ": " + exception.Message + trace);
        }

        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text.Replace("\r", "").Replace("\n", "\\n"));
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static RuntimePlatform platform
        {
            // This stub always reports Android, while Unity reports the platform the player
            // actually runs on.
            get { return RuntimePlatform.Android; }
        }

        /// <summary>A setting of the stand-in (reachable by default; EngineLoop.Reset restores that).</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The data folder that EngineLoop.Reset sets.</summary>
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "Tens");

        public static void OpenURL(string url)
        {
            // The URL is only logged here, while Unity hands it to the system to open.
            Debug.Log("Application.OpenURL " + url);
        }

        /// <summary>The device offers no advertising identifier here.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            delegateMethod("", false, "Advertising identifier not available");
            return false;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get; set; } = 3072;
    }

    /// <summary>The engine's random generator: a new seed on each launch, InitState for a known one, Range(int) excludes max, Range(float) includes it.</summary>
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed)
        {
            s_random = new System.Random(seed);
        }

        public static float value
        {
            get { return (float)(s_random.Next(0, 16777217) / 16777216.0); }
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : s_random.Next(min, max);
        }
    }

    /// <summary>No pointer exists here: tests and the Player set the mouse for the next frame.</summary>
    public static class Input
    {
        private static readonly bool[] s_down = new bool[3];
        private static readonly bool[] s_up = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button)
        {
            return s_down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_up[button];
        }

        internal static void EndFrame()
        {
            Array.Clear(s_down, 0, 3);
            Array.Clear(s_up, 0, 3);
        }
    }

    /// <summary>An orthographic camera looking down z from its position.</summary>
    public class Camera : Behaviour
    {
        public Rect pixelRect { get; set; } = new Rect(0f, 0f, Screen.width, Screen.height);
        /// <summary>
        /// The size is fixed at 5 with no setter, whereas Unity uses the camera's own
        /// orthographicSize and projection. With a 1920-pixel-high rect, one pixel is 10/1920 world
        /// units.
        /// </summary>
        private const float OrthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect r = pixelRect;
            float unitsPerPixel = OrthographicSize * 2f / r.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - r.center.x) * unitsPerPixel, c.y + (p.y - r.center.y) * unitsPerPixel, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return ScreenToWorldPoint(new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z));
        }
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
    }

    /// <summary>Immediate-mode GUI: nothing is drawn.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }
}
