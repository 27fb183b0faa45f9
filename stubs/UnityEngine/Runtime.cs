// Stand-in for the Unity engine: time, screen, input, application, PlayerPrefs, Debug, camera, canvas,
// renderers and textures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static ScreenOrientation orientation { get { return width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; } }
    }

    public static class Input
    {
        internal static bool s_Down, s_Up, s_PendingDown, s_PendingUp;
        public static Vector3 mousePosition { get; internal set; }

        internal static void BeginFrame()
        {
            if (s_PendingDown) { s_Down = true; s_PendingDown = false; }
            else if (s_PendingUp) { s_Up = true; s_PendingUp = false; }
        }

        internal static void EndFrame() { s_Down = s_Up = false; }

        /// <summary>
        /// Only button 0 is tracked and any other button gives false; Unity also reports the right
        /// and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public enum SystemLanguage { English, Korean }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Directory.GetCurrentDirectory();
        /// <summary>A desktop player, never Android.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
    }

    /// <summary>Kept in a file under persistentDataPath, so values survive a restart.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) s_Values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return s_Values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Every set rewrites the whole file at once; Unity writes PlayerPrefs on Save or when
            // the application quits.
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }

        static string Get(string key) { return Values.TryGetValue(key, out string v) ? v : null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any camera on an active object is returned, whatever its tag or enabled flag; Unity
        /// returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
        /// <summary>The UI is drawn over the screen, so world and screen points are the same.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    /// <summary>Marks a root object that spans the screen.</summary>
    public class Canvas : Behaviour { }

    public class Shader : Object
    {
        static readonly List<Shader> s_Shaders = new List<Shader>();
        /// <summary>A shader of the build, found again by Shader.Find.</summary>
        public Shader(string name) { this.name = name; s_Shaders.Add(this); }
        public static Shader Find(string name) { return s_Shaders.LastOrDefault(s => s.name == name); }
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
    }

    public enum TextureFormat { RGB24 }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        IntPtr m_Native;
        /// <summary>
        /// All arguments are ignored and no pixels are held; Unity allocates a texture of that size
        /// and format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) { }

        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipmap, bool linear, IntPtr nativeTex)
        {
            return new Texture2D(width, height, format, mipmap, linear) { m_Native = nativeTex };
        }

        public void UpdateExternalTexture(IntPtr nativeTex) { m_Native = nativeTex; }
        public IntPtr GetNativeTexturePtr() { return m_Native; }
    }
}
