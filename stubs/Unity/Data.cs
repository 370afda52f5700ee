// Stand-in for Unity's data services: PlayerPrefs (one JSON file under persistentDataPath),
// JsonUtility (public and [SerializeField] fields, handed on to Newtonsoft.Json), and WWW/WWWForm
// (http through HttpClient, file:// from disk). Not Unity; written from the app's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Prefs => prefs ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
        internal static void Reload() => prefs = null;
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));
        /// <summary>
        /// Each set writes the file at once, while Unity writes PlayerPrefs to disk only on Save or
        /// on quit.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }

        public static void SetString(string key, string value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
    }

    public static class JsonUtility
    {
        /// <summary>Unity's rule: public fields and [SerializeField] fields, never properties.</summary>
        class FieldsOnly : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var fields = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized));
                return fields.Select(f =>
                {
                    var p = CreateProperty(f, memberSerialization);
                    p.Readable = p.Writable = true;
                    return p;
                }).ToList();
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> task;
        string failure;
        readonly string url;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Fetch(form);
            Player.pending.Add(this);
        }

        async Task<byte[]> Fetch(WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://")) return File.ReadAllBytes(new Uri(url).LocalPath);
                if (!Player.Net) throw new Exception("Cannot resolve destination host");
                var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                if (!response.IsSuccessStatusCode) throw new Exception((int)response.StatusCode + " " + response.ReasonPhrase);
                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception e)
            {
                failure = e.Message;
                return null;
            }
        }

        internal void Wait() => task.Wait();
        /// <summary>The stand-in holds nothing native; the answer is kept by the finished task.</summary>
        public void Dispose() { }
        public bool isDone => task.IsCompleted;
        /// <summary>
        /// Jumps from 0 to 1 when the download ends, with none of the partial progress that Unity
        /// reports.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? task.Result ?? new byte[0] : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(1, 1) { name = Path.GetFileName(new Uri(url).LocalPath) };
                tex.LoadImage(bytes);
                return tex;
            }
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Only named in using lines of the app; nothing in it is called.</summary>
    internal static class Unused { }
}
