// Stand-in for the Unity engine: Time, Input, Debug and the serialization attributes. Time
// advances with each frame of the host; the host sets the input, which Input's own setters
// below take.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }

        internal static void Advance(float pDeltaTime)
        {
            deltaTime = pDeltaTime;
            time += pDeltaTime;
            timeSinceLevelLoad += pDeltaTime;
        }

        internal static void LoadLevel()
        {
            timeSinceLevelLoad = 0;
        }
    }

    public static class Input
    {
        private static readonly HashSet<int> buttonsDown = new HashSet<int>();
        private static readonly HashSet<int> buttonsUp = new HashSet<int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int pButton) => buttonsDown.Contains(pButton);
        public static bool GetMouseButtonUp(int pButton) => buttonsUp.Contains(pButton);
        public static float GetAxis(string pAxisName) => axes.GetValueOrDefault(pAxisName);

        /// <summary>
        /// Host: the button goes down during the next frame.
        /// </summary>
        public static void SetMouseButtonDown(int pButton) => buttonsDown.Add(pButton);

        /// <summary>
        /// Host: the button is released during the next frame.
        /// </summary>
        public static void SetMouseButtonUp(int pButton) => buttonsUp.Add(pButton);

        /// <summary>
        /// Host: the axis keeps this value until it is set again.
        /// </summary>
        public static void SetAxis(string pAxisName, float pValue) => axes[pAxisName] = pValue;

        internal static void EndFrame()
        {
            buttonsDown.Clear();
            buttonsUp.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object pMessage) => Console.WriteLine(pMessage);
        public static void LogException(Exception pException) => Console.Error.WriteLine(pException);
        public static void DrawRay(Vector3 pStart, Vector3 pDirection, Color pColor) { }
        public static void DrawRay(Vector3 pStart, Vector3 pDirection, Color pColor, float pDuration) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float pMin, float pMax)
        {
        }
    }
}
