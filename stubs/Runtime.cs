// Stand-in for Unity's runtime services (not Unity): Time on a fixed 1/60 s frame, Input set by the
// host, Debug's log, Application, Screen, Resources, JsonUtility and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
        public static float fixedDeltaTime => 0.02f;
        public static float realtimeSinceStartup => (float)Engine.time;
    }

    public enum KeyCode
    {
        None, Space, Escape, Return, Minus, KeypadMinus, UpArrow, DownArrow, LeftArrow, RightArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, E, Z
    }

    /// <summary>Key and button states the host sets for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static bool mouseDown;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        /// <summary>
        /// Unlike Unity, where GetKey stays true while a key is held, here it matches GetKeyDown:
        /// it is true only in the frame the host pressed the key.
        /// </summary>
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }

        public static void PressKey(KeyCode key) { keys.Add(key); }

        public static void PressMouse(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            mouseDown = true;
        }

        internal static void EndFrame()
        {
            keys.Clear();
            mouseDown = false;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here, where Unity gives false in a release player.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) { Engine.Log.Add(message?.ToString() ?? "Null"); }
        public static void LogError(object message) { Engine.Log.Add("Error: " + message); }
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, IPhonePlayer, Android }

    public static class Application
    {
        /// <summary>Addresses OpenURL was given; there is no browser here.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath
        {
            get
            {
                string path = Engine.DataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "grow-down");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 540 by 960 here, where Unity reports the real screen or window size.
        /// </summary>
        public static int width => 540;
        public static int height => 960;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>Reads the file Resources/name.* beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Only TextAsset loads here; any other type gives null, where Unity loads it.
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The host builds the scene afresh at the end of this frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
    }
}
