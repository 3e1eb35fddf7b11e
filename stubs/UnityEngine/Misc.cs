// Stand-in for the Unity engine: Time, Debug, Application, Resources, assets (Sprite, Texture2D, Font, TextAsset), audio, animation, Canvas, attributes.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, time;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + (message ?? "Null"));
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + (message ?? "Null"));
        public static void LogError(object message) => Console.WriteLine("[error] " + (message ?? "Null"));
    }

    public static class Application
    {
        /// <summary>
        /// Only raises a flag here; Unity closes the running player.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// Prints the address here; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Resources
    {
        // A TextAsset holds the file's real text (null when missing); any other asset is a blank placeholder named after the path.
        public static T Load<T>(string path) where T : Object, new()
        {
            if (typeof(T) != typeof(TextAsset)) return new T { name = path };
            var f = new[] { ".txt", ".json" }.Select(e => Path.Combine(Engine.ResourcesPath, path + e)).FirstOrDefault(File.Exists);
            return f == null ? null : (T)(Object)new TextAsset { name = path, text = File.ReadAllText(f) };
        }
        /// <summary>
        /// Makes an instance of the given type for every file except .meta ones, sorted by path;
        /// Unity returns only the assets that are of that type.
        /// </summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Engine.ResourcesPath, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                .Select(f => { var o = (Object)Activator.CreateInstance(systemTypeInstance); o.name = Path.GetFileNameWithoutExtension(f); return o; }).ToArray();
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }
    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        // Reads only the size from a PNG or JPEG header; anything else gives 8x8 and false, as Unity.
        public bool LoadImage(byte[] d)
        {
            width = height = 8;
            if (d == null) return false;
            if (d.Length > 24 && d[0] == 0x89) { width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19]; height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23]; return true; }
            if (d.Length > 2 && d[0] == 0xFF && d[1] == 0xD8)
                for (int i = 2; i + 9 < d.Length; i += 2 + (d[i + 2] << 8 | d[i + 3]))
                    if (d[i + 1] is 0xC0 or 0xC2) { height = d[i + 5] << 8 | d[i + 6]; width = d[i + 7] << 8 | d[i + 8]; return true; }
            return false;
        }
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => new Sprite { name = texture.name, texture = texture };
    }
    public class Font : Object { }
    public class Material : Object { }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
    public class Animation : Behaviour
    {
        public bool isPlaying;
        /// <summary>
        /// Always returns true here; Unity returns false when there is no default clip.
        /// </summary>
        public bool Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
