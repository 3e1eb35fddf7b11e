// Replacement of the "simple" save library: records are real files (JSON or plain text) in one save folder.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SimpleSave
{
    /// <summary>The save folder: SAVE_DIR, else "save" beside the program.</summary>
    public static class SaveFolder
    {
        public static string Path => Environment.GetEnvironmentVariable("SAVE_DIR") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "save");

        public static string File(string name) => System.IO.Path.Combine(Directory.CreateDirectory(Path).FullName, name);
    }
}

namespace simple
{
    using SimpleSave;

    /// <summary>Marks a field of a SerializedMonoBehaviour that IORoot.saveComponent writes.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalSerializedAttribute : Attribute { }

    public class SerializedMonoBehaviour : MonoBehaviour { }

    /// <summary>A save record named after its GameObject; its file is SaveFolder/&lt;name&gt;.</summary>
    public class IOComponent : MonoBehaviour
    {
        Hashtable data = new Hashtable();
        string FilePath => SaveFolder.File(gameObject.name);

        public string readString() => File.Exists(FilePath) ? File.ReadAllText(FilePath) : null;

        public void writeString(string s)
        {
            if (s == null) File.Delete(FilePath);
            else File.WriteAllText(FilePath, s);
        }

        public void add(string key, object value) => data[key] = value;
        public void set(string key, object value) => data[key] = value;
        public T get<T>(string key) => data[key] is T v ? v : default;
        public void write() => writeString(JsonConvert.SerializeObject(data));

        public void read()
        {
            var s = readString();
            if (s != null) data = (Hashtable)Plain(JToken.ReadFrom(new JsonTextReader(new StringReader(s)) { DateParseHandling = DateParseHandling.None }));
        }

        public void printData(string title) => Debug.Log(title + ": " + JsonConvert.SerializeObject(data));

        // JSON back to the kinds the callers stored: Hashtable, ArrayList, int, and the other plain values.
        static object Plain(JToken t) => t switch
        {
            JObject o => new Hashtable(o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value))),
            JArray a => new ArrayList(a.Select(Plain).ToArray()),
            JValue { Value: long l } when l >= int.MinValue && l <= int.MaxValue => (int)l,
            _ => ((JValue)t).Value
        };
    }

    public static class IORoot
    {
        /// <summary>The scene's IOComponent on the object of that name, or null.</summary>
        public static IOComponent findIO(string name)
        {
            foreach (var go in Engine.SceneObjects)
            {
                var c = go.name == name ? go.GetComponent<IOComponent>() : null;
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>Writes the [LocalSerialized] fields of the component as JSON to SaveFolder/&lt;object&gt;.&lt;Type&gt;.json.</summary>
        public static void saveComponent(SerializedMonoBehaviour component)
        {
            var fields = component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.IsDefined(typeof(LocalSerializedAttribute))).ToDictionary(f => f.Name, f => f.GetValue(component));
            File.WriteAllText(SaveFolder.File(component.gameObject.name + "." + component.GetType().Name + ".json"), JsonConvert.SerializeObject(fields, Formatting.Indented));
        }
    }
}
