// Stand-in for Unity's runtime services the scripts call: Time, Input, Debug, Gizmos, Cursor, Screen, Application,
// Resources and the Inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// These classes store values for the host to set; input, time and quitting come from the host,
    /// and drawing calls draw nothing.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
        internal static float realtime;
    }

    public enum KeyCode
    {
        A, D, S, W, F, UpArrow, DownArrow, LeftArrow, RightArrow,
        LeftShift, Escape, Mouse0, Keypad2, Keypad7, Keypad8
    }

    public static class Input
    {
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>(), _heldLastFrame = new HashSet<KeyCode>();
        private static float _mouseX, _mouseY;

        internal static void Set(IEnumerable<KeyCode> held, float mouseX, float mouseY)
        {
            _heldLastFrame = _held;
            _held = new HashSet<KeyCode>(held);
            _mouseX = mouseX;
            _mouseY = mouseY;
        }

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _held.Contains(key) && !_heldLastFrame.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !_held.Contains(key) && _heldLastFrame.Contains(key);

        /// <summary>
        /// Horizontal and Vertical jump straight to -1, 0 or 1 from the held keys, without the
        /// smoothing Unity's keyboard axes apply.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float Axis(KeyCode plus, KeyCode plusArrow, KeyCode minus, KeyCode minusArrow) =>
                (GetKey(plus) || GetKey(plusArrow) ? 1 : 0) - (GetKey(minus) || GetKey(minusArrow) ? 1 : 0);
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Axis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
                case "Mouse X": return _mouseX;
                case "Mouse Y": return _mouseY;
                default: throw new ArgumentException($"Input Axis {axisName} is not setup.");
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }

        private static void Write(string level, object message) => Console.WriteLine($"[{level}] {message}");
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    /// <summary>
    /// The size is fixed at 1920 by 1080, unlike Unity, which reports the real screen resolution.
    /// </summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.LoadResource(path) as T;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
    }

    /// <summary>
    /// The constructor discards min and max, which Unity's RangeAttribute keeps in fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
