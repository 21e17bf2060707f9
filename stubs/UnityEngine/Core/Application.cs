// Stand-in for Unity's Application, Time, Screen, Input and Debug (engine not available here): values come from EngineHost's simulated player.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum KeyCode { Escape = 27 }

    public static class Application
    {
        public static RuntimePlatform platform { get { return EngineHost.platform; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.persistentDataPath); return EngineHost.persistentDataPath; } }
        public static string streamingAssetsPath { get { return EngineHost.streamingAssetsPath; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This only logs here; Unity opens the URL with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // This sets EngineHost.quitRequested instead of closing the player, as Unity does.
            EngineHost.quitRequested = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return EngineHost.frameTime; } }
        public static float time { get { return (float)EngineHost.now; } }
        public static float realtimeSinceStartup { get { return (float)EngineHost.now; } }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed here; Unity reports the current screen or window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Input
    {
        internal static Vector2 mousePositionRaw;
        internal static int downFrame = -1, escapeFrame = -1;

        public static Vector3 mousePosition { get { return new Vector3(mousePositionRaw.x, mousePositionRaw.y, 0); } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && EngineHost.frameCount == downFrame; }
        /// <summary>
        /// This is true only on the frame of the press here, whereas Unity reports true on every
        /// frame the button is held.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && EngineHost.frameCount == downFrame; }
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && EngineHost.frameCount == escapeFrame; }
        public static bool anyKeyDown { get { return EngineHost.frameCount == escapeFrame || EngineHost.frameCount == downFrame; } }
    }

    public static class Debug
    {
        static void Write(string level, object message, bool error)
        {
            string line = level + (message?.ToString() ?? "Null");
            lock (EngineHost.log)
            {
                Console.WriteLine(line);
                EngineHost.log.Add(line);
                if (error) EngineHost.errors.Add(line);
            }
        }

        public static void Log(object message) { Write("", message, false); }
        public static void LogWarning(object message) { Write("Warning: ", message, false); }
        public static void LogError(object message) { Write("Error: ", message, true); }
        public static void LogException(Exception exception) { Write("Exception: ", exception, true); }
    }
}
