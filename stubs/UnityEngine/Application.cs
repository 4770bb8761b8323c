// Part of the stand-in for Unity's UnityEngine: Application, Screen, Input and Resources, with the values the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        PS3 = 9,
        XBOX360 = 10,
        Android = 11,
        NaCl = 12,
        LinuxPlayer = 13,
        FlashPlayer = 15,
        MetroPlayerX86 = 18,
        MetroPlayerX64 = 19,
        MetroPlayerARM = 20,
        WP8Player = 21,
        BB10Player = 22,
        TizenPlayer = 23,
        PSP2 = 24,
        PS4 = 25,
        PSMPlayer = 26,
        XboxOne = 27,
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static event LogCallback s_logCallbacks;

        /// <summary>Host setting: the build's scenes, each a builder that creates the scene's objects.</summary>
        public static readonly OrderedDictionary<string, Action> Scenes = new OrderedDictionary<string, Action>();

        /// <summary>Host setting: the device the player runs on.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        /// <summary>Host setting: where PlayerPrefs and saves are kept.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "CrimeLab");

        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; } = -1;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; }
        }

        /// <summary>Loads the scene at the end of this frame; every object not kept with DontDestroyOnLoad is destroyed.</summary>
        public static void LoadLevel(string name)
        {
            Runtime.LoadLevel(name);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Runtime.LoadLevel(name);
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            s_logCallbacks = handler;
        }

        internal static void Logged(string condition, string stackTrace, LogType type)
        {
            var callbacks = s_logCallbacks;
            if (callbacks != null)
            {
                callbacks(condition, stackTrace, type);
            }
        }
    }

    public static class Screen
    {
        /// <summary>Host setting.</summary>
        public static int width { get; set; } = 1024;

        /// <summary>Host setting.</summary>
        public static int height { get; set; } = 768;

        /// <summary>Host setting: the screen's pixels per inch, 0 when the device doesn't say.</summary>
        public static float dpi { get; set; } = 160f;
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, inactive scene objects and assets included.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Runtime.AllObjects().Where(type.IsInstanceOfType).ToArray();
        }
    }
}
