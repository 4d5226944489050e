// Stand-in for the Unity engine, written from the calls in src/: time, input set by the host,
// the platform, the screen, the console and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Time
    {
        private static double s_Time;
        private static double s_FixedTime;
        private static bool s_InFixedStep;
        private static float s_DeltaTime;

        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;

        /// <summary>Inside FixedUpdate this is the fixed step's time, as in Unity.</summary>
        public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }

        /// <summary>Inside FixedUpdate this is fixedDeltaTime.</summary>
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }

        internal static float unscaledTime { get; private set; }

        internal static void BeginFixedStep()
        {
            s_InFixedStep = true;
            s_FixedTime += fixedDeltaTime;
        }

        internal static void EndFixedStep() { s_InFixedStep = false; }

        internal static void BeginFrame(float unscaledDeltaTime)
        {
            s_DeltaTime = unscaledDeltaTime * timeScale;
            s_Time += s_DeltaTime;
            unscaledTime += unscaledDeltaTime;
        }
    }

    public enum KeyCode
    {
        None = 0, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift = 304, Escape = 27, Return = 13
    }

    /// <summary>Keys and mouse travel as the host sets them before each frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_HeldLastFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static float s_MouseX, s_MouseY;

        /// <summary>Host: holds or releases a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
                s_Held.Add(key);
            else
                s_Held.Remove(key);
        }

        /// <summary>Host: the mouse travel of the next frame.</summary>
        public static void SetMouseTravel(float x, float y)
        {
            s_MouseX = x;
            s_MouseY = y;
        }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode key in s_Held)
            {
                if (!s_HeldLastFrame.Contains(key))
                    s_Down.Add(key);
            }
            foreach (KeyCode key in s_HeldLastFrame)
            {
                if (!s_Held.Contains(key))
                    s_Up.Add(key);
            }
            s_HeldLastFrame.Clear();
            s_HeldLastFrame.UnionWith(s_Held);
        }

        internal static void EndFrame()
        {
            s_MouseX = 0f;
            s_MouseY = 0f;
        }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X")
                return s_MouseX;
            if (axisName == "Mouse Y")
                return s_MouseY;
            // Only the two mouse axes exist here, so names such as Horizontal throw, unlike Unity,
            // where a default project defines them.
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public static class Application
    {
        /// <summary>The desktop player of this machine.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values that scripts may overwrite, unlike Unity, where width and height are
        /// read-only and follow the real window.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    /// <summary>Writes to the console. DrawLine draws nothing: there is no renderer.</summary>
    public static class Debug
    {
        /// <summary>Errors and exceptions logged so far.</summary>
        public static int errorCount { get; private set; }

        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message)
        {
            errorCount++;
            Console.WriteLine("Error: " + message);
        }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            errorCount++;
            Console.WriteLine("Exception: " + exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
