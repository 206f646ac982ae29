// Plain stand-in of Unity engine services (time, screen, application, log, input, resources, JSON)
// for running the game's scripts without Unity. Input is what the host sets for the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// The time step is fixed at 1/60 second for every frame, whereas Unity measures the real
        /// time between frames.
        /// </summary>
        public static float deltaTime => 1 / 60f;
        public static float unscaledDeltaTime => 1 / 60f;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 portrait size, whereas Unity reports the actual
        /// window or display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        static string dataPath;

        public static int targetFrameRate { get; set; }
        public static string identifier => "com.example.roadgame";
        public static bool isQuitting { get; internal set; }

        /// <summary>
        /// Unity's persistentDataPath is read-only. Here it can be set, and otherwise it defaults
        /// to a folder under the user profile that is created on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".roadgame");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }

        /// <summary>
        /// The address is only logged, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        /// <summary>
        /// Quitting only sets a flag and logs, whereas Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            isQuitting = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Input
    {
        static string key;
        static bool mouseDown;

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
        /// <summary>
        /// This stays true for as long as the host leaves the key set, until Clear. Unity reports a
        /// key down only on the frame it was pressed.
        /// </summary>
        public static bool GetKeyDown(string name) => name == key;

        public static void SetKey(string name) => key = name;
        public static void SetMouse(bool down, Vector3 position) { mouseDown = down; mousePosition = position; }
        public static void Clear() { key = null; mouseDown = false; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

        // Audio clips are silent placeholders named after their path; nothing else is loaded.
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(AudioClip)) return null;
            if (!clips.TryGetValue(path, out var clip)) clips[path] = clip = new AudioClip { name = path };
            return clip as T;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Unity's JsonUtility ignores properties. System.Text.Json with IncludeFields writes
        /// public fields and public properties alike.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
