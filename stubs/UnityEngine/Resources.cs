// Stand-in for Unity's UnityEngine.Resources, TextAsset and ScriptableObject: assets are read from
// files under Player.ResourcesFolder, at path + ".json" (prefabs, ScriptableObjects, text) or
// ".txt"/".bytes" (text). A loaded asset is cached, so loading a path again gives the same object.
//
// Prefab JSON format (a GameObject; loaded as an inactive template outside the scene, which
// Object.Instantiate copies into the scene):
//   {
//     "name": "Panel",                      // defaults to the file name
//     "active": true,                       // activeSelf, default true
//     "components": [
//       { "type": "UnityEngine.RectTransform", "fields": { "sizeDelta": { "x": 100, "y": 50 } } },
//       { "type": "UnityEngine.UI.Text", "fields": { "text": "...", "alignment": "MiddleCenter" } },
//       { "type": "ReferenceCollector", "data": [ { "key": "k", "path": "Child/Sub" } ] }
//     ],
//     "children": [ { ...same shape... } ]
//   }
// "type" is a component type's full name or plain name, looked up in all loaded assemblies;
// "UnityEngine.RectTransform" turns the object's Transform into a RectTransform (UI components do
// that by themselves through RequireComponent). "fields" sets public fields/properties (and
// [SerializeField] fields) by name, the JSON value converted to the member's type (enums by name or
// number, vectors as {"x":..,"y":..}). A string given for a UnityEngine.Object-typed member (or an
// element of an array/List of them) is a path from the prefab's root ("" is the root itself) to a
// GameObject, or its component of the member's type; for a Sprite it is a name making a blank
// Sprite (or {"name":..,"width":..,"height":..}) unless Resources holds one at that path. In a
// list of objects, an entry's "path" sets its "gameObject" field, which serves "data" lists of
// {key, gameObject} entries: "data" beside "fields" is the same as "fields": {"data": ...}.
// ISerializationCallbackReceiver.OnAfterDeserialize runs on each component once all are loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            Type type = systemTypeInstance ?? typeof(Object);
            string basePath = Path.Combine(Player.ResourcesFolder, path.Replace('/', Path.DirectorySeparatorChar));
            lock (s_Cache)
            {
                if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
                {
                    GameObject prefab = LoadCached(basePath + ".json", "prefab") as GameObject;
                    if (prefab == null || type == typeof(GameObject))
                    {
                        return prefab;
                    }
                    return prefab.GetComponent(type);
                }
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    return LoadCached(basePath + ".json", "asset:" + type.AssemblyQualifiedName, type);
                }
                if (type == typeof(TextAsset) || type == typeof(Object))
                {
                    foreach (string ext in new[] { ".json", ".txt", ".bytes" })
                    {
                        string file = basePath + ext;
                        if (!File.Exists(file))
                        {
                            continue;
                        }
                        string kind = "text";
                        if (type == typeof(Object) && ext == ".json" && LooksLikePrefab(file))
                        {
                            kind = "prefab";
                        }
                        return LoadCached(file, kind);
                    }
                }
                return null;
            }
        }

        static bool LooksLikePrefab(string file)
        {
            try
            {
                JObject o = JObject.Parse(File.ReadAllText(file));
                return o["components"] != null || o["children"] != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static Object LoadCached(string file, string kind, Type assetType = null)
        {
            string key = kind + "|" + file;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null)
            {
                return cached;
            }
            if (!File.Exists(file))
            {
                return null;
            }
            string assetName = Path.GetFileNameWithoutExtension(file);
            Object result;
            if (kind == "prefab")
            {
                result = PrefabLoader.Load(File.ReadAllText(file), assetName);
            }
            else if (kind == "text")
            {
                result = new TextAsset(File.ReadAllBytes(file));
            }
            else
            {
                ScriptableObject so = ScriptableObject.CreateInstance(assetType);
                // Newtonsoft rules apply here: public properties are set and private
                // [SerializeField] fields are ignored, whereas Unity's serializer sets fields
                // only, including private [SerializeField] ones.
                JsonConvert.PopulateObject(File.ReadAllText(file), so);
                Serialization.AfterDeserialize(so);
                result = so;
            }
            if (kind != "prefab")
            {
                result.name = assetName;
            }
            s_Cache[key] = result;
            return result;
        }

        internal static void ClearCache()
        {
            lock (s_Cache)
            {
                s_Cache.Clear();
            }
        }
    }

    /// <summary>
    /// Unity's TextAsset also has a bytes property; this one gives its content only as text.
    /// </summary>
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        /// <summary>The bytes as UTF-8 text (a byte order mark is dropped).</summary>
        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable runs on the new instance here, unlike Unity's CreateInstance,
            // which calls both.
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    /// <summary>Builds a prefab template from the JSON format described at the top of this file.</summary>
    static class PrefabLoader
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        sealed class PendingFields
        {
            public Component Target;
            public JObject Fields;
        }

        internal static GameObject Load(string json, string defaultName)
        {
            JObject root = JObject.Parse(json);
            var pending = new List<PendingFields>();
            GameObject go = Build(root, null, defaultName, pending);
            foreach (PendingFields p in pending)
            {
                ApplyFields(p.Target, p.Fields, go);
            }
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
            {
                Serialization.AfterDeserialize(c);
            }
            return go;
        }

        static GameObject Build(JObject j, Transform parent, string defaultName, List<PendingFields> pending)
        {
            GameObject go = GameObject.CreateDetached((string)j["name"] ?? defaultName);
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            JToken active = j["active"];
            if (active != null)
            {
                go.m_ActiveSelf = (bool)active;
            }
            var claimed = new List<Component>();
            JArray components = j["components"] as JArray;
            if (components != null)
            {
                foreach (JObject cj in components.Children<JObject>())
                {
                    string typeName = (string)cj["type"];
                    Type type = ResolveType(typeName);
                    if (type == null)
                    {
                        Debug.LogWarning("Prefab '" + go.name + "': component type '" + typeName + "' not found");
                        continue;
                    }
                    Component c;
                    if (type == typeof(RectTransform))
                    {
                        c = go.m_Transform as RectTransform ?? Engine.ReplaceTransform(go);
                    }
                    else if (typeof(Transform).IsAssignableFrom(type))
                    {
                        c = go.m_Transform;
                    }
                    else
                    {
                        c = null;
                        foreach (Component existing in go.m_Components)
                        {
                            if (existing.GetType() == type && !claimed.Contains(existing))
                            {
                                c = existing;
                                break;
                            }
                        }
                        c = c ?? go.AddComponent(type);
                    }
                    if (c == null)
                    {
                        continue;
                    }
                    claimed.Add(c);
                    JObject fields = cj["fields"] as JObject;
                    JToken data = cj["data"];
                    if (data != null)
                    {
                        fields = fields == null ? new JObject() : (JObject)fields.DeepClone();
                        fields["data"] = data;
                    }
                    if (fields != null)
                    {
                        pending.Add(new PendingFields { Target = c, Fields = fields });
                    }
                }
            }
            JArray children = j["children"] as JArray;
            if (children != null)
            {
                foreach (JObject child in children.Children<JObject>())
                {
                    Build(child, go.m_Transform, "GameObject", pending);
                }
            }
            return go;
        }

        /// <summary>A component type by full name, then by plain name, in all loaded assemblies.</summary>
        internal static Type ResolveType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            lock (s_Types)
            {
                Type found;
                if (s_Types.TryGetValue(name, out found) && found != null)
                {
                    return found;
                }
                found = Search(name);
                if (found == null)
                {
                    LoadReferencedAssemblies();
                    found = Search(name);
                }
                s_Types[name] = found;
                return found;
            }
        }

        static Type Search(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assemblies)
            {
                Type t = a.GetType(name, false);
                if (t != null && typeof(Component).IsAssignableFrom(t))
                {
                    return t;
                }
            }
            foreach (Assembly a in assemblies)
            {
                foreach (Type t in TypesOf(a))
                {
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t))
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        static IEnumerable<Type> TypesOf(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }

        static void LoadReferencedAssemblies()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (AssemblyName n in a.GetReferencedAssemblies())
                {
                    try
                    {
                        Assembly.Load(n);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        static void ApplyFields(Component target, JObject fields, GameObject root)
        {
            Type type = target.GetType();
            foreach (JProperty p in fields.Properties())
            {
                try
                {
                    if (!SetMember(target, type, p.Name, p.Value, root))
                    {
                        Debug.LogWarning("Prefab '" + root.name + "': " + type.Name + " has no field '" + p.Name + "'");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Prefab '" + root.name + "': cannot set " + type.Name + "." + p.Name + ": " + e.Message);
                }
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type k = type; k != null; k = k.BaseType)
            {
                FieldInfo f = k.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // Readonly fields and public fields marked [NonSerialized] are accepted too,
                // whereas Unity's serializer skips both.
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                {
                    return f;
                }
            }
            return null;
        }

        static bool SetMember(object target, Type type, string name, JToken value, GameObject root)
        {
            FieldInfo f = FindField(type, name);
            if (f != null)
            {
                f.SetValue(target, Convert(value, f.FieldType, root));
                return true;
            }
            PropertyInfo prop = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (prop != null && prop.CanWrite && prop.GetSetMethod() != null)
            {
                prop.SetValue(target, Convert(value, prop.PropertyType, root), null);
                return true;
            }
            return false;
        }

        static object Convert(JToken token, Type type, GameObject root)
        {
            if (token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ResolveObject(token, type, root);
            }
            Type element = null;
            if (type.IsArray)
            {
                element = type.GetElementType();
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                element = type.GetGenericArguments()[0];
            }
            if (element != null && token is JArray && HasObjectRefs(element, 0))
            {
                JArray array = (JArray)token;
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(element, array.Count);
                    for (int i = 0; i < array.Count; i++)
                    {
                        result.SetValue(Convert(array[i], element, root), i);
                    }
                    return result;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in array)
                {
                    list.Add(Convert(item, element, root));
                }
                return list;
            }
            if (token is JObject && HasObjectRefs(type, 0))
            {
                object instance = Activator.CreateInstance(type, true);
                foreach (JProperty p in ((JObject)token).Properties())
                {
                    if (p.Name == "path")
                    {
                        FieldInfo go = FindField(type, "gameObject");
                        if (go != null)
                        {
                            go.SetValue(instance, ResolveObject(p.Value, go.FieldType, root));
                            continue;
                        }
                    }
                    SetMember(instance, type, p.Name, p.Value, root);
                }
                return instance;
            }
            return token.ToObject(type);
        }

        /// <summary>Whether values of this type can hold UnityEngine.Object references.</summary>
        static bool HasObjectRefs(Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (depth > 3 || type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return false;
            }
            if (type.IsArray)
            {
                return HasObjectRefs(type.GetElementType(), depth + 1);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return HasObjectRefs(type.GetGenericArguments()[0], depth + 1);
            }
            string ns = type.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return false;
            }
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (HasObjectRefs(f.FieldType, depth + 1))
                {
                    return true;
                }
            }
            return false;
        }

        static Object ResolveObject(JToken token, Type type, GameObject root)
        {
            if (type == typeof(Sprite))
            {
                JObject o = token as JObject;
                string spriteName = o != null ? (string)o["name"] : (string)token;
                Sprite fromResources = o == null ? Resources.Load<Sprite>(spriteName) : null;
                if (fromResources != null)
                {
                    return fromResources;
                }
                float w = o != null && o["width"] != null ? (float)o["width"] : 0f;
                float h = o != null && o["height"] != null ? (float)o["height"] : 0f;
                Sprite blank = Sprite.Create(null, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f));
                blank.name = spriteName ?? "";
                return blank;
            }
            if (token.Type != JTokenType.String)
            {
                return null;
            }
            string path = (string)token;
            if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
            {
                Transform t = path.Length == 0 || path == "." ? root.m_Transform : root.m_Transform.Find(path);
                if (t == null && path == root.name)
                {
                    t = root.m_Transform;
                }
                else if (t == null && path.StartsWith(root.name + "/", StringComparison.Ordinal))
                {
                    t = root.m_Transform.Find(path.Substring(root.name.Length + 1));
                }
                if (t != null)
                {
                    return typeof(Component).IsAssignableFrom(type) ? (Object)t.m_GameObject.GetComponent(type) : t.m_GameObject;
                }
            }
            Object asset = Resources.Load(path, type);
            if (asset == null)
            {
                Debug.LogWarning("Prefab '" + root.name + "': nothing at '" + path + "' for a " + type.Name);
            }
            return asset;
        }
    }
}
