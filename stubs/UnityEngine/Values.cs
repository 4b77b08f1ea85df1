// Stand-in for Unity's value types and static services (Vector3, Color, Mathf, Random, Time,
// Screen, Input, Debug, Application, Resources, WaitForSeconds, SerializeField).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(Vector3 a, float d) { return d * a; }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    public static class Random
    {
        private static System.Random _rng = new System.Random();

        public static void InitState(int seed)
        {
            _rng = new System.Random(seed);
        }

        /// <summary>max is exclusive.</summary>
        public static int Range(int min, int max)
        {
            return _rng.Next(min, max);
        }

        /// <summary>
        /// Unlike Unity's float overload, which can return max itself, this one scales NextDouble,
        /// which stays below 1, so with min 0 and max 1 the result is always less than 1.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)_rng.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        /// <summary>A fixed frame step.</summary>
        public static float deltaTime { get { return 1f / 30f; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen here is always 480 by 800, while Unity reports the real size of the window or
        /// display.
        /// </summary>
        public static int width { get { return 480; } }
        public static int height { get { return 800; } }
    }

    public enum TouchPhase
    {
        Began
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
        public Vector2 position { get; internal set; }
    }

    /// <summary>Touches and keys last one frame; the host sets them.</summary>
    public static class Input
    {
        internal static readonly List<Touch> Touches = new List<Touch>();
        internal static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();

        public static int touchCount { get { return Touches.Count; } }

        public static Touch GetTouch(int index)
        {
            return Touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Keys.Contains(key);
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        /// <summary>Acts at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            Host.PendingLevel = name;
        }
    }

    public static class Resources
    {
        /// <summary>The prefab registered under that name, or null.</summary>
        public static Object Load(string path)
        {
            GameObject prefab;
            return Host.Prefabs.TryGetValue(path, out prefab) ? prefab : null;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
