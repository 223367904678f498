// Stand-in for Unity's player services: Time, Debug (to standard output), Screen, Application and
// the device (OpenURL and Handheld print what the phone would do), SceneManager, PlayerPrefs (kept
// in one file) and Input (fed by the program that hosts the game).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        public static float time
        {
            get { return (float)Engine.time; }
        }

        public static int frameCount
        {
            get { return Engine.frame; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.ExceptionCount++;
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 unless the host sets it, where Unity reports the device's screen.
        /// </summary>
        public static int width { get; internal set; } = 1080;

        public static int height { get; internal set; } = 1920;
    }

    public enum SystemLanguage
    {
        Chinese,
        ChineseSimplified,
        ChineseTraditional,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
        Ukrainian,
        Unknown
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

        public static string persistentDataPath { get; internal set; }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[device] open " + url);
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Console.WriteLine("[device] vibrate");
        }
    }

    /// <summary>
    /// Keys and values kept in one text file under Application.persistentDataPath, written on
    /// every change, so saved data outlives the run.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static readonly Dictionary<string, (char type, string value)> _values = new Dictionary<string, (char, string)>();

        static string FilePath
        {
            get { return Application.persistentDataPath == null ? null : Path.Combine(Application.persistentDataPath, FileName); }
        }

        internal static void Load()
        {
            _values.Clear();
            if (FilePath == null || !File.Exists(FilePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3 && parts[0].Length == 1)
                {
                    _values[Unescape(parts[1])] = (parts[0][0], Unescape(parts[2]));
                }
            }
        }

        static void Write()
        {
            if (FilePath == null)
            {
                return;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, (char type, string value)> pair in _values)
            {
                text.Append(pair.Value.type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.value)).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString());
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        }

        static string Unescape(string s)
        {
            return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
        }

        static void Set(string key, char type, string value)
        {
            _values[key] = (type, value);
            // Written to disk at once, while Unity keeps changes in memory until PlayerPrefs.Save
            // or quitting.
            Write();
        }

        static string Get(string key, char type)
        {
            return _values.TryGetValue(key, out (char type, string value) entry) && entry.type == type ? entry.value : null;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return int.TryParse(Get(key, 'i'), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return float.TryParse(Get(key, 'f'), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            _values.Clear();
            Write();
        }
    }

    public enum KeyCode
    {
        None,
        Space,
        Return,
        Escape,
        Backspace,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow
    }

    /// <summary>
    /// Mouse (touch) and keys as the host program feeds them, read by the scripts frame by frame.
    /// </summary>
    public static class Input
    {
        static bool _held;
        static bool _wasHeld;
        static bool _frameHeld;
        static Vector3 _position;
        static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return _position; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is ever reported; Unity also reports buttons 1 and 2.
            return button == 0 && _frameHeld && !_wasHeld;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _frameHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !_frameHeld && _wasHeld;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        /// <summary>
        /// The finger (or mouse button) is on the screen at the position from the next frame on.
        /// </summary>
        public static void SetMouse(bool held, Vector3 position)
        {
            _held = held;
            _position = position;
        }

        /// <summary>
        /// The key is down during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            _pressed.Add(key);
        }

        internal static void Clear()
        {
            _held = _wasHeld = _frameHeld = false;
            _pressed.Clear();
            _down.Clear();
        }

        internal static void BeginFrame()
        {
            _frameHeld = _held;
            _down.UnionWith(_pressed);
            _pressed.Clear();
        }

        internal static void EndFrame()
        {
            _wasHeld = _frameHeld;
            _down.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is destroyed and built again at the start of the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            // The build index is ignored and the one scene is rebuilt, while Unity loads the scene
            // at that index.
            Engine.LoadScene();
        }
    }
}
