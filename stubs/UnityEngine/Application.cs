// Stand-in for UnityEngine's Application: levels run by the stand-in's frame loop, quit recorded, settable data path.
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        static string m_PersistentDataPath;

        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        public static int levelCount { get { return Engine.levelCount; } }
        /// <summary>
        /// Always true in this stub, even outside play mode, whereas Unity's isPlaying is false in
        /// the editor when not playing.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }

        public static string persistentDataPath
        {
            get { return m_PersistentDataPath; }
            // Writable here, unlike Unity's read-only persistentDataPath, and setting it also
            // calls PlayerPrefs.Unload.
            set { m_PersistentDataPath = value; PlayerPrefs.Unload(); }
        }

        public static event LogCallback logMessageReceived;

        public static void LoadLevel(int index) { Engine.RequestLevel(index); }
        public static void LoadLevel(string name)
        {
            int index = Engine.LevelIndex(name);
            if (index < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            else Engine.RequestLevel(index);
        }
        public static void Quit() { Engine.quitRequested = true; }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            LogCallback callback = logMessageReceived;
            if (callback != null) callback(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            loadedLevel = 0;
            loadedLevelName = "";
            targetFrameRate = -1;
            logMessageReceived = null;
            m_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
        }

        static Application() { Reset(); }
    }
}
