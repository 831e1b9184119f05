// Stands in for Unity's value types and engine services (maths, random, input, time, screen,
// application, player prefs, logging, attributes) so this project's code runs without the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public override string ToString() { return $"({x}, {y})"; }
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static bool operator ==(Vector3 a, Vector3 b) { return a.Equals(b); }
        public static bool operator !=(Vector3 a, Vector3 b) { return !a.Equals(b); }
        /// <summary>
        /// Each axis is compared within 1e-5, so both Equals and == are approximate, unlike Unity,
        /// whose Equals is exact and whose == tests whether the distance between the vectors is
        /// under about 1e-5.
        /// </summary>
        public bool Equals(Vector3 o) { return Math.Abs(x - o.x) < 1e-5f && Math.Abs(y - o.y) < 1e-5f && Math.Abs(z - o.z) < 1e-5f; }
        public override bool Equals(object o) { return o is Vector3 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return $"({x}, {y}, {z})"; }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color cyan => new Color(0, 1, 1);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f);

        public override string ToString() { return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})"; }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            return Channel(color.r) + Channel(color.g) + Channel(color.b);
        }

        private static string Channel(float value)
        {
            return Math.Clamp((int)Math.Round(value * 255f), 0, 255).ToString("X2");
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            // Seeding gives System.Random's sequence, so the same seed yields different numbers
            // than in Unity, whose generator is Xorshift-based.
            generator = new System.Random(seed);
        }

        /// <summary> An int in [minInclusive, maxExclusive); minInclusive when the range is empty. </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
                return minInclusive;
            return generator.Next(minInclusive, maxExclusive);
        }

        /// <summary> A float in [minInclusive, maxInclusive]. </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public enum KeyCode
    {
        None, Escape
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector2 mouseScrollDelta { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary> Host input: the key reads as pressed during the next frame. </summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary> Host input: the wheel reads as scrolled during the next frame. </summary>
        public static void Scroll(float delta) { mouseScrollDelta = new Vector2(0, delta); }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; }
    }

    public static class Application
    {
        private static string dataPath;

        /// <summary> Set when the game asks to quit; the host ends then. </summary>
        public static bool quitRequested { get; set; }

        /// <summary> A folder under the user's local application data, made on first use; tests may point it elsewhere. </summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity builds this path from the company and product names and offers no setter.
                // Here it is a fixed folder under local application data, created on every read,
                // and setting it drops the cached PlayerPrefs.
                if (dataPath == null)
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MinefieldGame");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set
            {
                dataPath = value;
                PlayerPrefs.Reload();
            }
        }

        public static void Quit()
        {
            // Only the flag is set and play goes on, unlike Unity's Quit, which closes a built
            // player.
            quitRequested = true;
        }
    }

    /// <summary> Key-value settings kept in PlayerPrefs.json under persistentDataPath. </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string filePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Reload() { values = null; }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, JsonElement>();
                    if (File.Exists(filePath))
                    {
                        try
                        {
                            values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(filePath)) ?? values;
                        }
                        catch (JsonException)
                        {
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return key != null && Values.TryGetValue(key, out var v) && v.TryGetInt32(out var i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return key != null && Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, JsonSerializer.SerializeToElement(value)); }

        public static void SetFloat(string key, float value) { Set(key, JsonSerializer.SerializeToElement(value)); }

        private static void Set(string key, JsonElement value)
        {
            Values[key] = value;
            // Every Set writes the whole file at once, unlike Unity, which keeps changes in memory
            // until Save or quit.
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(filePath, JsonSerializer.Serialize(Values));
        }
    }

    public class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : PropertyAttribute
    {
        public MultilineAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type is taken, unlike Unity, which also has constructors for two and
        /// three types that fill m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
