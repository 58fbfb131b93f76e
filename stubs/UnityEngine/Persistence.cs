// Plain stand-in for Unity's PlayerPrefs, Application, JsonUtility and Resources so that the game's scripts run without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Application
    {
        private static string _persistentDataPath;

        /// <summary>
        /// Settable by the host (stand-in); else $UNITY_PERSISTENT_DATA_PATH, else a folder under the
        /// user's local data (or temp) directory.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath != null) return _persistentDataPath;
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Unity builds this path per platform from the company and product names. Here it
                // is the environment variable's value or a fixed unity-standin folder, and the
                // result is cached after the first read.
                return _persistentDataPath = !string.IsNullOrEmpty(env) ? env
                    : Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "unity-standin");
            }
            set => _persistentDataPath = value;
        }

        public static bool isPlaying => true;
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath: read at first use, written by Save (and at exit, as Unity does on quit).</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static bool _dirty;
        private static bool _exitHooked;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (KeyValuePair<string, JsonNode> entry in JsonNode.Parse(File.ReadAllText(FilePath)).AsObject())
                    {
                        JsonObject typed = entry.Value.AsObject();
                        if (typed.TryGetPropertyValue("int", out JsonNode i)) _values[entry.Key] = i.GetValue<int>();
                        else if (typed.TryGetPropertyValue("float", out JsonNode f)) _values[entry.Key] = f.GetValue<float>();
                        else if (typed.TryGetPropertyValue("string", out JsonNode s)) _values[entry.Key] = s.GetValue<string>();
                    }
                }
                if (!_exitHooked)
                {
                    _exitHooked = true;
                    AppDomain.CurrentDomain.ProcessExit += (_, _) =>
                    {
                        if (_dirty) Save();
                    };
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            _dirty = true;
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            _dirty |= Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            _dirty = true;
        }

        public static void Save()
        {
            var root = new JsonObject();
            foreach (KeyValuePair<string, object> entry in Values)
            {
                root[entry.Key] = entry.Value switch
                {
                    int i => new JsonObject { ["int"] = i },
                    float f => new JsonObject { ["float"] = f },
                    _ => new JsonObject { ["string"] = (string)entry.Value }
                };
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, root.ToJsonString(JsonUtility.Options(true)));
            _dirty = false;
        }

        /// <summary>Forgets the values in memory (not the file); the next use reads the file again.</summary>
        internal static void ResetState()
        {
            _values = null;
            _dirty = false;
        }
    }

    /// <summary>Public and [SerializeField] fields of [Serializable] types, with arrays, List&lt;T&gt;, enums (as numbers) and nested classes; no dictionaries.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : WriteObject(obj).ToJsonString(Options(prettyPrint));
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            // Any type with a constructor is created here, MonoBehaviour and ScriptableObject
            // included, while Unity's FromJson refuses those types and needs FromJsonOverwrite.
            object target = Activator.CreateInstance(type, true);
            ReadObject(JsonNode.Parse(json).AsObject(), target);
            return target;
        }

        internal static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions
        {
            WriteIndented = pretty,
            IndentSize = 4,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && IsSerializable(f.FieldType);
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays and lists whose elements are themselves arrays or lists pass this check
            // recursively, so nested collections are written and read here. Unity's serializer
            // does not support nested arrays or lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        private static JsonObject WriteObject(object obj)
        {
            var json = new JsonObject();
            foreach (FieldInfo f in Fields(obj.GetType())) json[f.Name] = WriteValue(f.GetValue(obj), f.FieldType);
            return json;
        }

        private static JsonNode WriteValue(object value, Type type)
        {
            if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
            if (typeof(Object).IsAssignableFrom(type)) return new JsonObject { ["instanceID"] = (value as Object)?.GetInstanceID() ?? 0 };
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
            switch (value)
            {
                case bool b: return JsonValue.Create(b);
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case char c: return JsonValue.Create((int)c);
            }
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
            if (type.IsArray || value is IList)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var array = new JsonArray();
                if (value != null)
                    foreach (object item in (IList)value) array.Add(WriteValue(item, element));
                return array;
            }
            return WriteObject(value ?? Activator.CreateInstance(type, true));
        }

        private static void ReadObject(JsonObject json, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                if (json.TryGetPropertyValue(f.Name, out JsonNode node)) f.SetValue(target, ReadValue(node, f.FieldType));
        }

        private static object ReadValue(JsonNode node, Type type)
        {
            if (node == null || typeof(Object).IsAssignableFrom(type)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, (long)node.GetValue<double>());
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                JsonArray items = node.AsArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(ReadValue(items[i], type.GetElementType()), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode item in node.AsArray()) list.Add(ReadValue(item, type.GetGenericArguments()[0]));
                return list;
            }
            object obj = Activator.CreateInstance(type, true);
            ReadObject(node.AsObject(), obj);
            return obj;
        }
    }

    /// <summary>Assets the host registers by path (stand-in), loaded as Unity loads them from Resources folders.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new();

        public static void Register(string path, Object asset) => _assets[path] = asset;

        public static Object Load(string path) => _assets.TryGetValue(path, out Object asset) && asset ? asset : null;

        /// <summary>The asset as T, or its component T when the asset is a GameObject.</summary>
        public static T Load<T>(string path) where T : Object
        {
            Object asset = Load(path);
            if (asset is T t) return t;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : null;
        }

        /// <summary>Done on the next frame.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));

        public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));

        internal static void ResetState()
        {
            _assets.Clear();
            ResourceRequest.ResetState();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; private set; }

        /// <summary>A handler added after completion runs at once, as in Unity.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else _completed += value;
            }
            remove => _completed -= value;
        }

        internal void Complete()
        {
            isDone = true;
            _completed?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private static readonly List<ResourceRequest> _pending = new();

        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
            _pending.Add(this);
        }

        public Object asset { get; }

        internal static void CompletePending()
        {
            ResourceRequest[] done = _pending.ToArray();
            _pending.Clear();
            foreach (ResourceRequest r in done) r.Complete();
        }

        internal static void ResetState() => _pending.Clear();
    }
}
