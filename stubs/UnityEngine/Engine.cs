// Stand-in for the Unity engine (not Unity itself): time, screen, input, the application and
// PlayerPrefs. The stand-in reports Android, the platform the game is built for.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public enum RuntimePlatform
    {
        Android
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }
    }

    public enum KeyCode
    {
        Escape,
        Tab,
        Menu
    }

    /// <summary>
    /// What the player pressed, held for the next frame only; PressKey and Tap are the stand-in's
    /// own setters.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static bool s_Tap;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Keys.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Tap;
        }

        public static void PressKey(KeyCode key)
        {
            s_Keys.Add(key);
        }

        public static void Tap(Vector3 screenPosition)
        {
            mousePosition = screenPosition;
            s_Tap = true;
        }

        internal static void Clear()
        {
            s_Keys.Clear();
            s_Tap = false;
        }
    }

    /// <summary>
    /// Kept for the run; when FilePath is set (the stand-in's own setting), read from that file and
    /// written to it on each change, as a phone keeps them between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();
        private static string s_FilePath;

        public static string FilePath
        {
            get { return s_FilePath; }
            set
            {
                s_FilePath = value;
                s_Values.Clear();
                if (File.Exists(value))
                {
                    foreach (var line in File.ReadAllLines(value).Where(l => l.Contains('=')))
                    {
                        var at = line.IndexOf('=');
                        s_Values[line.Substring(0, at)] = line.Substring(at + 1);
                    }
                }
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string val;
            return s_Values.TryGetValue(key, out val) ? val : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            s_Values[key] = value;
            Save();
        }

        public static int GetInt(string key)
        {
            int val;
            return int.TryParse(GetString(key), out val) ? val : 0;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        internal static void Reset()
        {
            s_FilePath = null;
            s_Values.Clear();
        }

        private static void Save()
        {
            if (s_FilePath != null)
            {
                File.WriteAllLines(s_FilePath, s_Values.Select(p => p.Key + "=" + p.Value));
            }
        }
    }
}
