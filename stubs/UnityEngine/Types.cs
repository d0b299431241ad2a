// Stand-in for the Unity engine's value types, static services and attributes: only the members
// the game's scripts call.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Components are compared exactly in this stub. Unity's == counts two vectors as equal
        /// when the squared length of their difference is below about 1e-10, so values that differ
        /// only by rounding compare unequal here.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white => new Color(1, 1, 1, 1);
    }

    public static class ColorUtility
    {
        /// <summary>Reads "#RRGGBB" (or "#RRGGBBAA").</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            // Only #RRGGBB and #RRGGBBAA are read in this stub. Unity's method also accepts #RGB,
            // #RGBA and colour names such as red, which give false here.
            if (htmlString == null || !htmlString.StartsWith("#") || (htmlString.Length != 7 && htmlString.Length != 9)
                || !uint.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
                return false;
            if (htmlString.Length == 7) v = (v << 8) | 0xFF;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>0 to 1, both inclusive.</summary>
        public static float value => random.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        /// <summary>min inclusive, max exclusive.</summary>
        public static int Range(int minInclusive, int maxExclusive) => minInclusive < maxExclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PictureIT");

        /// <summary>A folder that exists, as Unity creates it.</summary>
        public static string persistentDataPath { get => Directory.CreateDirectory(dataPath).FullName; set => dataPath = value; }

        /// <summary>
        /// Quit here only raises quitting and the process keeps running, whereas a Unity player
        /// closes after it.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        internal static void Log(LogType type, string message, string stackTrace = "")
        {
            Console.Error.WriteLine((type == LogType.Log ? message : $"{type}: {message}") + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    /// <summary>Writes to standard error, Unity's player log; never to the screen.</summary>
    public static class Debug
    {
        public static void Log(object message) => Application.Log(LogType.Log, message?.ToString());
        public static void LogWarning(object message) => Application.Log(LogType.Warning, message?.ToString());
        public static void LogError(object message) => Application.Log(LogType.Error, message?.ToString());
        public static void LogException(Exception exception) =>
            Application.Log(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here, while Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitWhile
    {
        internal readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        /// <summary>The sprite is named after its texture.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }

    public class AudioSource : Behaviour
    {
        private float playedAt = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; }
        public bool loop { get; set; }

        /// <summary>True for the clip's length in game time after Play.</summary>
        public bool isPlaying => clip != null && (loop ? playedAt > float.NegativeInfinity : Time.time < playedAt + clip.length);

        public void Play() => playedAt = Time.time;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}
