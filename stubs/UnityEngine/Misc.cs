// Part of the .NET stand-in for Unity's UnityEngine: device information (Android defaults, matching Application.platform) and the profiler.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string s_deviceModel = "samsung GT-I9300";
        private static string s_deviceName = Environment.MachineName;
        private static string s_deviceUniqueIdentifier = MachineGuid();
        private static string s_graphicsDeviceVersion = "OpenGL ES 2.0";
        /// <summary>
        /// A fixed 2048, where Unity reports the device's actual memory.
        /// </summary>
        private static int s_systemMemorySize = 2048;
        private static string s_operatingSystem = "Android OS 4.4.2 / API-19";

        public static string deviceModel
        {
            get { return s_deviceModel; }
            // Unity's SystemInfo properties are read-only; this stub lets the host set
            // deviceModel, deviceUniqueIdentifier and graphicsDeviceVersion.
            set { s_deviceModel = value; }
        }

        public static string deviceName
        {
            get { return s_deviceName; }
        }

        public static string deviceUniqueIdentifier
        {
            get { return s_deviceUniqueIdentifier; }
            set { s_deviceUniqueIdentifier = value; }
        }

        public static string graphicsDeviceVersion
        {
            get { return s_graphicsDeviceVersion; }
            set { s_graphicsDeviceVersion = value; }
        }

        // Megabytes.
        public static int systemMemorySize
        {
            get { return s_systemMemorySize; }
        }

        public static string operatingSystem
        {
            get { return s_operatingSystem; }
        }

        // Stable per machine: derived from the machine name.
        private static string MachineGuid()
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes("UnityEngine.SystemInfo:" + Environment.MachineName));
            return new Guid(hash).ToString();
        }
    }

    public static class Profiler
    {
        // Textures as uncompressed RGBA32 (a released render texture nothing); other objects count nothing.
        public static int GetRuntimeMemorySize(Object o)
        {
            var texture = o as Texture;
            var renderTexture = o as RenderTexture;
            return texture != null && (renderTexture == null || !renderTexture.released) ? texture.width * texture.height * 4 : 0;
        }
    }
}
