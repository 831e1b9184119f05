// Stands in for Unity's serializer, Instantiate, JsonUtility and Resources so this project's code
// runs without the engine. Assets are plain JSON files under Resources/ beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary> The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized]. </summary>
        internal static FieldInfo[] GetFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached))
                return cached;
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && IsSerializable(f.FieldType))
                        fields.Add(f);
            return fieldCache[type] = fields.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
                return true;
            // Element types are checked recursively, so nested collections such as List<int[]>
            // count as serializable here, unlike Unity, which does not serialize a list or array
            // of lists or arrays.
            if (t.IsArray)
                return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            return IsSerializableType(t);
        }

        private static bool IsSerializableType(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsGenericType &&
                   !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        /// <summary> Gives every null serialized List, array, UnityEvent and [Serializable] class a new empty instance. </summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Objects nested more than seven levels below the target keep their null fields,
            // unlike Unity, whose serialization depth limit is ten.
            if (depth > 7)
                return;
            foreach (var f in GetFields(target.GetType()))
            {
                var type = f.FieldType;
                if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                    continue;
                var value = f.GetValue(target);
                if (value == null)
                {
                    value = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type, true);
                    f.SetValue(target, value);
                }
                if (IsSerializableType(type))
                    FillDefaults(value, depth + 1);
            }
        }

        internal static object Copy(object value, IDictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case string _:
                    return value;
                case UnityEventBase e:
                    return e.CloneRemapped(map);
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        newList.Add(Copy(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
                return value;
            if (!type.IsValueType && !IsSerializableType(type))
                return value;
            var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
            foreach (var f in GetFields(type))
                f.SetValue(copy, Copy(f.GetValue(value), map));
            return copy;
        }

        internal static void WriteObject(Utf8JsonWriter writer, object target)
        {
            writer.WriteStartObject();
            foreach (var f in GetFields(target.GetType()))
            {
                if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
                    continue;
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(target));
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null: writer.WriteNullValue(); break;
                case string s: writer.WriteStringValue(s); break;
                case bool b: writer.WriteBooleanValue(b); break;
                // Enums are written by name, unlike Unity's JsonUtility, which writes their
                // numeric value; ReadValue accepts either form.
                case Enum e: writer.WriteStringValue(e.ToString()); break;
                case float f: writer.WriteNumberValue(f); break;
                case double d: writer.WriteNumberValue(d); break;
                // Object references are written as their Resources path, or their name when
                // Resources did not load them, unlike JsonUtility, which writes an object holding
                // an instance ID.
                case Object o: if (Object.IsNull(o)) writer.WriteNullValue(); else writer.WriteStringValue(Resources.PathOf(o)); break;
                case IList list:
                    writer.WriteStartArray();
                    foreach (var item in list)
                        WriteValue(writer, item);
                    writer.WriteEndArray();
                    break;
                default:
                    if (value.GetType().IsPrimitive)
                        writer.WriteNumberValue(Convert.ToInt64(value));
                    else
                        WriteObject(writer, value);
                    break;
            }
        }

        internal static void ReadInto(object target, JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("JSON must be an object to fill " + target.GetType().Name);
            foreach (var f in GetFields(target.GetType()))
                if (element.TryGetProperty(f.Name, out var value))
                    f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target)));
        }

        private static object ReadValue(JsonElement element, Type type, object existing)
        {
            try
            {
                if (typeof(UnityEventBase).IsAssignableFrom(type))
                    return existing;
                if (element.ValueKind == JsonValueKind.Null)
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                if (type == typeof(string))
                    return element.GetString();
                if (type == typeof(bool))
                    return element.GetBoolean();
                if (type.IsEnum)
                    return element.ValueKind == JsonValueKind.String ? Enum.Parse(type, element.GetString(), true) : Enum.ToObject(type, element.GetInt64());
                if (type.IsPrimitive)
                    return Convert.ChangeType(element.GetDouble(), type);
                if (typeof(Object).IsAssignableFrom(type))
                    return Resources.Load(element.GetString(), type);
                if (type.IsArray || type.IsGenericType)
                {
                    var itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var items = element.EnumerateArray().Select(e => ReadValue(e, itemType, null)).ToList();
                    if (type.IsArray)
                    {
                        var array = Array.CreateInstance(itemType, items.Count);
                        for (int i = 0; i < items.Count; i++)
                            array.SetValue(items[i], i);
                        return array;
                    }
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in items)
                        list.Add(item);
                    return list;
                }
                var target = existing ?? Activator.CreateInstance(type, true);
                ReadInto(target, element);
                if (!type.IsValueType)
                    FillDefaults(target);
                return target;
            }
            catch (InvalidOperationException e)
            {
                throw new ArgumentException("JSON value doesn't fit " + type.Name + ": " + e.Message, e);
            }
            catch (FormatException e)
            {
                throw new ArgumentException("JSON value doesn't fit " + type.Name + ": " + e.Message, e);
            }
        }

        internal static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json ?? "");
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<(Component source, Component clone)>();
            var root = Mirror(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
                foreach (var f in Serializer.GetFields(from.GetType()))
                    f.SetValue(to, Serializer.Copy(f.GetValue(from), map));
            root.transform.Attach(parent);
            if (root.activeInHierarchy)
                Engine.RefreshActive(root);
            return map[original];
        }

        private static GameObject Mirror(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var clone = new GameObject(source.name, false);
            if (!source.activeSelf)
                clone.SetActive(false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.position = source.transform.position;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children)
            {
                var childClone = Mirror(child.gameObject, map, pairs);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null)
                return "";
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
                Serializer.WriteObject(writer, obj);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            using var document = Serializer.Parse(json);
            // ScriptableObject types are created through CreateInstance and filled, unlike Unity's
            // JsonUtility.FromJson, which throws an ArgumentException for types derived from
            // UnityEngine.Object and requires FromJsonOverwrite.
            var target = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            Serializer.ReadInto(target, document.RootElement);
            if (!type.IsValueType)
                Serializer.FillDefaults(target);
            return target;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<Object, string> paths = new Dictionary<Object, string>(ReferenceEqualityComparer.Instance);
        private static GameObject placeholderHolder;

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (!loaded.TryGetValue(path, out var asset) || Object.IsNull(asset))
            {
                asset = Create(path, type);
                if (asset == null)
                    return null;
            }
            if (asset is GameObject go && type == typeof(Transform))
                return go.transform;
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        private static Object Create(string path, Type type)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            var assetName = Path.GetFileName(path);
            Object asset;
            if (File.Exists(file))
            {
                if (!typeof(ScriptableObject).IsAssignableFrom(type))
                    return null;
                asset = ScriptableObject.CreateInstance(type);
                asset.name = assetName;
                Remember(path, asset);
                using var document = Serializer.Parse(File.ReadAllText(file));
                Serializer.ReadInto(asset, document.RootElement);
                Serializer.FillDefaults(asset);
                return asset;
            }
            // With no JSON file, a Sprite or AudioClip is made empty, and a GameObject or
            // Transform request gets an empty child of an inactive holder that is kept across
            // loads. A missing asset therefore still loads, unlike Unity, whose Resources.Load
            // returns null for a path with no asset.
            if (type == typeof(Sprite))
                asset = new Sprite(assetName);
            else if (type == typeof(AudioClip))
                asset = AudioClip.Create(assetName, 44100, 1, 44100, false);
            else if (type == typeof(GameObject) || type == typeof(Transform))
            {
                if (!placeholderHolder)
                {
                    placeholderHolder = new GameObject("Resources (placeholders)");
                    placeholderHolder.SetActive(false);
                    Object.DontDestroyOnLoad(placeholderHolder);
                }
                var placeholder = new GameObject(assetName);
                placeholder.transform.SetParent(placeholderHolder.transform);
                asset = placeholder;
            }
            else
                return null;
            Remember(path, asset);
            return asset;
        }

        private static void Remember(string path, Object asset)
        {
            loaded[path] = asset;
            paths[asset] = path;
        }

        internal static string PathOf(Object asset)
        {
            return paths.TryGetValue(asset, out var path) ? path : asset.name;
        }

        internal static bool IsPlaceholderHolder(GameObject go)
        {
            return ReferenceEquals(go, placeholderHolder);
        }
    }
}
