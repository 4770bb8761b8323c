// Part of the stand-in for Unity's UnityEngine: the host's side of the Unity player. A test or the example program drives frames with it.
using System;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float DefaultStep = 1f / 30f;

        /// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame, destroys, then a pending scene load.</summary>
        public static void Step(float deltaTime = DefaultStep)
        {
            Runtime.Frame(deltaTime);
        }

        /// <summary>Runs frames until the condition holds; false if it still does not after the given game time.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 60f, float deltaTime = DefaultStep)
        {
            float end = Time.time + timeoutSeconds;
            while (!condition())
            {
                if (Time.time >= end)
                {
                    return false;
                }
                Step(deltaTime);
            }
            return true;
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void Run(float seconds, float deltaTime = DefaultStep)
        {
            float end = Time.time + seconds;
            while (Time.time < end)
            {
                Step(deltaTime);
            }
        }

        /// <summary>The player quits: every object is destroyed, the preferences are written and the clock restarts.</summary>
        public static void Reset()
        {
            Runtime.Reset();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; } = 0.02f;

        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }
    }
}
