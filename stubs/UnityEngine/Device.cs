// Stand-in for the Unity engine (UnityEngine): the device (time, input, screen, application
// settings), logging, resources, camera and physics picking.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { English = 10, Japanese = 22 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>Input from the host: a press lasts exactly one frame.</summary>
    public static class Input
    {
        static Vector3? queued;
        static bool down;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Always 0, unlike Unity, which counts real touches.
        /// </summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => new Touch { position = mousePosition };
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        /// <summary>
        /// True only on the frame of a press, unlike Unity, where it stays true while the button is
        /// held.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && down;

        /// <summary>The host's press at a screen point, seen by the next frame.</summary>
        public static void Press(Vector3 screenPosition) => queued = screenPosition;

        internal static void BeginFrame()
        {
            down = queued.HasValue;
            if (down) mousePosition = queued.Value;
            queued = null;
        }

        internal static void EndFrame() => down = false;
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public static class Application
    {
        /// <summary>Device storage; the host sets it from --data.</summary>
        public static string persistentDataPath { get; set; } = Path.GetFullPath("data");
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; } = SystemLanguage.Japanese;
        /// <summary>The device's network; the host switches it off for --offline.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every URL opened, in order (there is no browser).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    /// <summary>Resources.Load reads the output's Resources folder; art that has no file is a blank
    /// placeholder named by its path.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            if (typeof(T) == typeof(TextAsset))
                return file == null ? null : (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = path };
            // A missing sprite or font gives a placeholder named by its path, where Unity would
            // give null.
            if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(Font))
            {
                var key = typeof(T).Name + ":" + path;
                if (!placeholders.TryGetValue(key, out var o))
                    placeholders[key] = o = typeof(T) == typeof(Sprite) ? new Sprite { name = path } : (Object)new Font { name = path };
                return (T)o;
            }
            return null;
        }
    }

    /// <summary>An orthographic camera looking along +z; a world unit is Screen.height / (2 *
    /// orthographicSize) pixels.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.Objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float PixelsPerUnit => Screen.height / (2 * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) * PixelsPerUnit + Screen.width / 2f, (w.y - c.y) * PixelsPerUnit + Screen.height / 2f, w.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)));

        /// <summary>The renderer is a stand-in: nothing is drawn.</summary>
        public void Render() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual bool Contains(Vector3 p) => false;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Contains(Vector3 p)
        {
            var s = transform.lossyScale;
            var c = transform.position + Vector3.Scale(s, center);
            return Math.Abs(p.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(p.y - c.y) <= Math.Abs(size.y * s.y) / 2;
        }
    }

    public static class Physics
    {
        /// <summary>Hits the nearest (smallest z) active object whose collider lies under the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            // Tests only whether a collider holds the ray's origin, unlike Unity, which casts
            // along the ray's direction.
            var target = Engine.Objects.Where(o => o.activeInHierarchy && !o.destroyPending)
                .SelectMany(o => o.GetComponents<Collider>()).Where(c => c.enabled && c.Contains(ray.origin))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
            hit = new RaycastHit { transform = target?.transform };
            return target != null;
        }
    }
}
