// Stand-in for Unity's engine services: Time, Screen, Application, SystemInfo, Debug, Input
// (touches and mouse driven by the host's commands), Camera, Physics.Raycast and colliders.
// Not Unity; written from the app's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        /// <summary>
        /// A fixed frame time set by the player, not the measured length of the last frame as in
        /// Unity. Time.time is the frame count times this value.
        /// </summary>
        public static float deltaTime => Player.FrameTime;
        internal static int frameCount { get; private set; }
        internal static void Reset() { time = 0; frameCount = 0; }
        internal static void Advance() { frameCount++; time = frameCount * Player.FrameTime; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes, while Unity reports the device's screen.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 420;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LowMemoryCallback();
        public static event LowMemoryCallback lowMemory;
        public static int targetFrameRate;
        public static string persistentDataPath { get; private set; } = Path.Combine(Path.GetTempPath(), "garmeLin");
        internal static void SetDataPath(string path)
        {
            persistentDataPath = path;
            Directory.CreateDirectory(path);
            lowMemory = null;
            PlayerPrefs.Reload();
        }
        public static NetworkReachability internetReachability => Player.Net ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        /// <summary>The app's own version, from the assembly that holds the app.</summary>
        public static string version => AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(a => a.GetName().Name == "garmeLin")?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0] ?? "1.0";

        /// <summary>
        /// Prints the url instead of opening it.
        /// </summary>
        public static void OpenURL(string url) => Player.Print("open: " + url);
        internal static void RaiseLowMemory() => lowMemory?.Invoke();
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Built from a hash of the data path, not from the device as in Unity.
        /// </summary>
        public static string deviceUniqueIdentifier => "device-" + Math.Abs(Application.persistentDataPath.GetHashCode()).ToString("x");
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static Logger logger { get; } = new Logger();
        static void Print(string kind, object message)
        {
            if (logger.logEnabled) Player.Print(kind + message);
        }
        public static void Log(object message) => Print("log: ", message);
        public static void LogWarning(object message) => Print("warning: ", message);
        internal static void LogError(object message) => Print("error: ", message);
        internal static void LogException(Exception e) => Print("exception: ", e);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    /// <summary>Input for the current frame, from the frames that the host's touch command queued.</summary>
    public static class Input
    {
        internal class FrameInput { public Touch[] touches = new Touch[0]; public bool down, up; public GameObject over; }
        static readonly Queue<FrameInput> queued = new Queue<FrameInput>();
        static FrameInput current = new FrameInput();
        internal static GameObject pointerTarget => current.over;

        internal static void Queue(FrameInput f) => queued.Enqueue(f);
        internal static bool Busy => queued.Count > 0;
        internal static void Clear() { queued.Clear(); current = new FrameInput(); }
        internal static void NextFrame() => current = queued.Count > 0 ? queued.Dequeue() : new FrameInput();

        public static int touchCount => current.touches.Length;
        public static Touch GetTouch(int index) => current.touches[index];
        /// <summary>
        /// Only button 0 is reported here; any other button always gives false.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && current.down;
        public static bool GetMouseButtonUp(int button) => button == 0 && current.up;
        public static Vector3 mousePosition => current.touches.Length > 0 ? (Vector3)current.touches[0].position : Vector3.zero;
        /// <summary>"Mouse X" and "Mouse Y" follow the first finger's movement, 0.1 a pixel.</summary>
        public static float GetAxis(string axisName)
        {
            if (current.touches.Length == 0) return 0;
            var d = current.touches[0].deltaPosition;
            return axisName == "Mouse X" ? d.x * 0.1f : axisName == "Mouse Y" ? d.y * 0.1f : 0;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        internal Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// Knows only Unity's built-in layer names, so any other name gives -1.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    /// <summary>The ray hits the collider of the object that the host's touch started on.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            var target = Input.pointerTarget;
            var col = target != null && target.activeInHierarchy ? target.GetComponent<Collider>() : null;
            hitInfo = new RaycastHit { collider = col };
            return col != null;
        }
    }

    public class Collider : Component { }
    public class BoxCollider : Collider { }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public static Camera main => Player.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
        /// <summary>
        /// The screen point is ignored here: the ray always starts at the camera and points along
        /// world forward.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, Vector3.forward);
        /// <summary>The camera renders nothing: its target stays blank.</summary>
        public void Render() { }
    }
}
