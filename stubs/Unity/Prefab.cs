// Stand-in for Unity's prefabs, Resources and AssetBundle. A prefab is a JSON file: a tree of
// objects, each with name, active, tag, layer, an optional rect (a RectTransform; children of a
// rect object get one too), an optional transform, its components by type name with field values,
// and children. A field that holds an object or component names it by path from the prefab's
// root ("" is the root); a field that holds an asset names it; a UnityEvent is a list of
// {target, component, method[, arg]}. A bundle is a zip of such prefabs plus images and WAV audio
// by name. Instantiate deep-copies the serialized fields, pointing references inside the copy at
// the copy. Not Unity; written from the app's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Prefab
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .Where(x => typeof(Component).IsAssignableFrom(x)).ToList();
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
            return types[name] = t ?? throw new Exception("Unknown component type " + name);
        }

        /// <summary>Builds a prefab asset from its JSON; assets names resolve through asset.</summary>
        internal static GameObject Parse(string json, Func<string, Type, Object> asset)
        {
            var links = new List<Action<GameObject>>();
            var root = Build(JObject.Parse(json), null, asset, links);
            foreach (var link in links) link(root);
            return root;
        }

        static GameObject Build(JObject o, GameObject parent, Func<string, Type, Object> asset, List<Action<GameObject>> links)
        {
            bool rect = o["rect"] != null || parent?.transform is RectTransform;
            var go = new GameObject((string)o["name"] ?? "GameObject", true, rect)
            {
                activeSelfFlag = (bool?)o["active"] ?? true,
                tag = (string)o["tag"] ?? "Untagged",
                layer = (int?)o["layer"] ?? 0
            };
            if (parent != null) { go.transform.parentTf = parent.transform; parent.transform.children.Add(go.transform); }
            foreach (var p in new[] { o["rect"], o["transform"] }.OfType<JObject>().SelectMany(x => x.Properties()))
                SetMember(go.transform, p.Name, p.Value, asset, links);
            foreach (JObject c in o["components"] ?? new JArray())
            {
                var type = FindType((string)c["type"]);
                var comp = go.components.FirstOrDefault(x => x.GetType() == type) ?? go.AddComponent(type);
                foreach (var p in (c["fields"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                    SetMember(comp, p.Name, p.Value, asset, links);
            }
            foreach (JObject child in o["children"] ?? new JArray()) Build(child, go, asset, links);
            return go;
        }

        static void SetMember(object target, string name, JToken value, Func<string, Type, Object> asset, List<Action<GameObject>> links)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = t.GetField(name, all);
                if (f != null) { Convert(value, f.FieldType, asset, links, v => f.SetValue(target, v)); return; }
                var p = t.GetProperty(name, all);
                if (p != null && p.CanWrite) { Convert(value, p.PropertyType, asset, links, v => p.SetValue(target, v)); return; }
            }
            throw new Exception("No member " + name + " on " + target.GetType().Name);
        }

        static Object Resolve(GameObject root, string path, Type type)
        {
            var tr = path == "" ? root.transform : root.transform.Find(path) ?? throw new Exception("No object at " + path + " in " + root.name);
            return type == typeof(GameObject) ? tr.gameObject : type.IsInstanceOfType(tr) ? tr : tr.GetComponent(type);
        }

        static void Convert(JToken v, Type type, Func<string, Type, Object> asset, List<Action<GameObject>> links, Action<object> set)
        {
            if (v.Type == JTokenType.Null) { set(null); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type)) links.Add(root => set(Resolve(root, (string)v, type)));
                else set(asset((string)v, type));
                return;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var ev = (UnityEventBase)Activator.CreateInstance(type, true);
                foreach (JObject call in v)
                    links.Add(root => ev.persistent.Add(new PersistentCall
                    {
                        target = Resolve(root, (string)call["target"] ?? "", FindType((string)call["component"] ?? "Transform")),
                        method = (string)call["method"],
                        arg = (string)call["arg"]
                    }));
                set(ev);
                return;
            }
            var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null && v is JArray arr)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                for (int i = 0; i < arr.Count; i++) list.Add(null);
                for (int i = 0; i < arr.Count; i++) { int k = i; Convert(arr[i], element, asset, links, x => list[k] = x); }
                if (!type.IsArray) { set(list); return; }
                links.Add(_ => { var a = Array.CreateInstance(element, list.Count); list.CopyTo(a, 0); set(a); });
                return;
            }
            if (v is JObject obj && type.IsClass && type != typeof(string))
            {
                var inst = Activator.CreateInstance(type, true);
                foreach (var p in obj.Properties()) SetMember(inst, p.Name, p.Value, asset, links);
                set(inst);
                return;
            }
            if (v is JArray nums && (type == typeof(Vector2) || type == typeof(Vector3)))
            {
                var f = nums.Select(n => (float)n).Concat(new[] { 0f, 0f }).ToArray();
                set(type == typeof(Vector2) ? new Vector2(f[0], f[1]) : (object)new Vector3(f[0], f[1], f[2]));
                return;
            }
            if (type == typeof(Color)) { ColorUtility.TryParseHtmlString((string)v, out var c); set(c); return; }
            if (type.IsEnum) { set(Enum.Parse(type, (string)v)); return; }
            set(v.ToObject(type));
        }

        /// <summary>Deep-copies an object's tree; references inside the tree point at the copy.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            foreach (var t in copy.GetComponentsInChildren<Transform>(true)) t.gameObject.isAsset = false;
            if (parent != null) { copy.transform.parentTf = parent; parent.children.Add(copy.transform); }
            else Player.AddRoot(copy);
            if (copy.activeInHierarchy) Player.Activate(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true, src.transform is RectTransform) { activeSelfFlag = src.activeSelfFlag, tag = src.tag, layer = src.layer };
            map[src] = go;
            var st = src.transform; var dt = go.transform;
            dt.localPosition = st.localPosition; dt.localEulerAngles = st.localEulerAngles; dt.localScale = st.localScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
            }
            map[st] = dt;
            foreach (var c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            foreach (var child in st.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentTf = dt;
                dt.children.Add(cc.transform);
            }
            return go;
        }

        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialized(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase ev: return ev.Clone(map);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) copy.Add(CopyValue(x, map));
                    return copy;
            }
            var type = v.GetType();
            // A class without SerializableAttribute is handed over by reference, so the clone
            // shares the original's object. Unity does not serialize such a field, so its clone
            // keeps the value its own constructor gave.
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false)) return v;
            var inst = Activator.CreateInstance(type, true);
            CopyFields(v, inst, map);
            return inst;
        }
    }

    public static class Resources
    {
        /// <summary>The app's Resources folder, copied beside the program by the build.</summary>
        static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        internal static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            if (loaded.TryGetValue(key, out var o) && o) return o;
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            // The first file whose name matches is taken whatever its extension, so when two
            // assets share a name the type asked for does not choose between them. Unity picks the
            // asset of the requested type; here a mismatch ends as null.
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            return loaded[key] = Asset.FromBytes(Path.GetFileNameWithoutExtension(file), Path.GetExtension(file), File.ReadAllBytes(file), type, (n, t) => Load(n, t));
        }
        /// <summary>
        /// Nothing is freed, and the operation is never handed to Player.Load, so it never reports
        /// done, unlike Unity, which unloads unused assets and completes.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    internal static class Asset
    {
        internal static Object FromBytes(string name, string ext, byte[] data, Type type, Func<string, Type, Object> asset)
        {
            Object o;
            switch (ext.ToLowerInvariant())
            {
                case ".json": o = Prefab.Parse(System.Text.Encoding.UTF8.GetString(data), asset); break;
                case ".wav": o = AudioClip.FromWav(name, data); break;
                default:
                    var tex = new Texture2D(1, 1) { name = name };
                    tex.LoadImage(data);
                    o = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                    break;
            }
            o.name = name;
            return o;
        }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path) };
            using (var zip = ZipFile.OpenRead(path))
                foreach (var e in zip.Entries.Where(e => e.Name != ""))
                    using (var s = e.Open()) { var ms = new MemoryStream(); s.CopyTo(ms); bundle.entries[e.FullName] = ms.ToArray(); }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        internal Object LoadAsset(string name, Type type)
        {
            string key = name + "|" + type.Name;
            if (loaded.TryGetValue(key, out var o)) return o;
            var entry = entries.Keys.FirstOrDefault(k => Path.GetFileNameWithoutExtension(k).Equals(name, StringComparison.OrdinalIgnoreCase)
                && (type == typeof(Object) || (type == typeof(GameObject)) == k.EndsWith(".json")));
            if (entry == null) return null;
            o = Asset.FromBytes(Path.GetFileNameWithoutExtension(entry), Path.GetExtension(entry), entries[entry], type, LoadAsset);
            return type.IsInstanceOfType(o) ? loaded[key] = o : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in loaded.Values) Destroy(o);
            loaded.Clear();
            destroyed = true;
        }
    }
}
