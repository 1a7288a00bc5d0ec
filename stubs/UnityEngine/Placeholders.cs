// Stand-in for the Unity engine (UnityEngine): Resources.Load, the placeholders that stand in for
// prefabs and scenes (src/Resources/Prefabs.txt, Fields.json), and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".yaml" };
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        internal static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>A text asset from the Resources folder, else the placeholder prefab that Prefabs.txt
        /// names for the path (or its component of the asked type), else null.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Unlike Unity, which loads assets packed into the build, this stub reads text files
            // from a Resources folder beside the program. For anything else it hands back a
            // placeholder GameObject built from Prefabs.txt.
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_textExtensions)
                {
                    string file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file))
                    {
                        if (!s_loaded.TryGetValue(file, out Object asset))
                        {
                            asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                            s_loaded[file] = asset;
                        }
                        return asset;
                    }
                }
            }
            GameObject prefab = Placeholders.Prefab(path, null);
            if (prefab == null)
            {
                return null;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
            {
                return prefab;
            }
            // Any other asked type, such as Sprite, Texture2D or AudioClip, always gives null in
            // this stub, while Unity can load assets of those types from a Resources folder.
            return typeof(Component).IsAssignableFrom(systemTypeInstance) ? prefab.GetComponent(systemTypeInstance) : null;
        }

        internal static void ClearCaches()
        {
            s_loaded.Clear();
            Placeholders.Clear();
        }
    }

    /// <summary>Builds the placeholders and fills their serialized fields before Awake: an empty field of a
    /// component type of the game reuses the one in the placeholder being built (a widget of the engine or of UI only
    /// the one on the field's own object), else gets a child named after the field
    /// carrying it; a GameObject field gets an empty child; a field named for a prefab or model
    /// (`...Prefab...`, `...Model`) gets its own inactive placeholder; sprites, textures, clips, fonts get
    /// blank objects; arrays and lists stay empty (null elements given by Fields.json follow the same rule).
    /// A Prefabs.txt line `Owner.field Type...` adds components to a field's child or prefab.</summary>
    internal static class Placeholders
    {
        private static Dictionary<string, string[]> s_prefabLines;
        private static JObject s_fields;
        private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        internal static void Clear()
        {
            s_prefabLines = null;
            s_fields = null;
            s_prefabs.Clear();
        }

        private static Dictionary<string, string[]> PrefabLines
        {
            get
            {
                if (s_prefabLines == null)
                {
                    s_prefabLines = new Dictionary<string, string[]>();
                    string file = Path.Combine(Resources.Folder, "Prefabs.txt");
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length > 0 && !parts[0].StartsWith("#"))
                            {
                                s_prefabLines[parts[0]] = parts[1..];
                            }
                        }
                    }
                }
                return s_prefabLines;
            }
        }

        private static JObject FieldValues
        {
            get
            {
                if (s_fields == null)
                {
                    string file = Path.Combine(Resources.Folder, "Fields.json");
                    s_fields = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                }
                return s_fields;
            }
        }

        /// <summary>Finds a component type by its name or full name in the loaded assemblies.</summary>
        internal static Type FindType(string name)
        {
            if (!s_types.TryGetValue(name, out Type found))
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        found = found ?? Array.Find(a.GetTypes(), t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                    }
                    catch (ReflectionTypeLoadException)
                    {
                    }
                }
                s_types[name] = found;
            }
            return found;
        }

        /// <summary>The placeholder prefab for a key: a Resources path or `Owner.field` listed in Prefabs.txt,
        /// else (for a field) a blank one carrying fallbackType. Built once and cached.</summary>
        internal static GameObject Prefab(string key, Type fallbackType, bool always = false)
        {
            if (s_prefabs.TryGetValue(key, out GameObject cached) && Object.IsAlive(cached))
            {
                return cached;
            }
            if (LineFor(key) == null && !always)
            {
                return null;
            }
            GameObject go = new GameObject(true, key.Substring(key.LastIndexOf('/') + 1));
            s_prefabs[key] = go;
            Populate(go, key, fallbackType);
            return go;
        }

        /// <summary>The Prefabs.txt line for a key; an array element's key (`Owner.field3`) falls back to the field's.</summary>
        private static string[] LineFor(string key)
        {
            if (PrefabLines.TryGetValue(key, out string[] line) || PrefabLines.TryGetValue(key.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'), out line))
            {
                return line;
            }
            return null;
        }

        /// <summary>Adds the field's own type (if a component) and the components that Prefabs.txt lists
        /// for the key, then wires them all.</summary>
        private static void Populate(GameObject go, string key, Type fieldType)
        {
            List<Type> types = new List<Type>();
            if (fieldType != null && typeof(Component).IsAssignableFrom(fieldType) && !typeof(Transform).IsAssignableFrom(fieldType))
            {
                types.Add(Concrete(fieldType));
            }
            string[] typeNames = LineFor(key);
            if (typeNames != null)
            {
                foreach (string n in typeNames)
                {
                    if (n.IndexOf('/') > 0 || n == "inactive")
                    {
                        continue;
                    }
                    Type t = FindType(n);
                    if (t == null)
                    {
                        Debug.LogError("Prefabs.txt: no component type " + n + " for " + key);
                    }
                    else if (types.Count > 0 && types[0] != null && types[0].IsAssignableFrom(t))
                    {
                        types[0] = t;
                    }
                    else
                    {
                        types.Add(t);
                    }
                }
            }
            // Built as an asset so that nothing wakes before the wiring is done.
            bool wasAsset = go.m_asset;
            go.m_asset = true;
            go.m_placeholder = false;
            List<Component> added = new List<Component>();
            foreach (Type t in types)
            {
                if (t != null)
                {
                    added.Add(go.AddComponent(t));
                }
            }
            go.m_placeholder = true;
            // `Child/Type` puts the component on a child of that name; `inactive` starts the object off.
            foreach (string n in typeNames ?? new string[0])
            {
                int slash = n.IndexOf('/');
                if (slash > 0)
                {
                    Transform found = go.transform.Find(n.Substring(0, slash));
                    GameObject child = found != null ? found.gameObject : new GameObject(n.Substring(0, slash));
                    child.transform.SetParent(go.transform, false);
                    child.m_placeholder = false;
                    added.Add(child.AddComponent(FindType(n.Substring(slash + 1))));
                    child.m_placeholder = true;
                }
            }
            foreach (Component c in added)
            {
                Wire(c);
            }
            go.m_asset = wasAsset;
            if (typeNames != null && Array.IndexOf(typeNames, "inactive") >= 0)
            {
                go.SetActive(false);
            }
            if (go.activeInHierarchy)
            {
                Lifecycle.Activate(go);
            }
        }

        /// <summary>The type itself, or for an abstract one (Graphic: Image) its first concrete subclass by name.</summary>
        private static Type Concrete(Type t)
        {
            if (!t.IsAbstract || t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic))
            {
                return t.IsAbstract ? typeof(UI.Image) : t;
            }
            List<Type> candidates = new List<Type>(Array.FindAll(t.Assembly.GetTypes(), c => !c.IsAbstract && t.IsAssignableFrom(c) && !c.IsGenericTypeDefinition));
            candidates.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            return candidates.Count > 0 && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) ? candidates[0] : null;
        }

        private static bool IsPrefabName(string field)
        {
            string n = field.ToLowerInvariant().TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').TrimEnd('s');
            return n.Contains("prefab") || n.EndsWith("model");
        }

        private static bool IsBlankAsset(Type t)
        {
            return t == typeof(Sprite) || t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip) || t == typeof(Font) || t == typeof(TextAsset);
        }

        private static bool IsEngineType(Type t)
        {
            return t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");
        }

        /// <summary>Fills the component's empty serialized fields and applies Fields.json, before Awake.</summary>
        internal static void Wire(Component c)
        {
            Transform root = c.transform;
            while (root.parent != null && root.parent.gameObject.m_placeholder)
            {
                root = root.parent;
            }
            ApplyFieldValues(c);
            WireObject(c, root.gameObject, c.gameObject, 0);
        }

        private static void ApplyFieldValues(Object target)
        {
            for (Type t = target.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in Serialization.Fields(t))
                {
                    JToken token = FieldValues[t.Name + "." + f.Name];
                    if (token != null && f.DeclaringType == t)
                    {
                        f.SetValue(target, token.ToObject(f.FieldType, JsonUtility.s_serializer));
                    }
                }
            }
        }

        private static void WireObject(object target, GameObject root, GameObject holder, int depth)
        {
            foreach (FieldInfo f in Serialization.Fields(target.GetType()))
            {
                bool engine = IsEngineType(f.DeclaringType);
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (value == null || value is Object dead && !Object.IsAlive(dead))
                {
                    // In Unity an empty field holding a UnityEngine.Object stays null at Awake.
                    // Here a game-declared one is passed to Make for a placeholder. A field
                    // declared by an engine type stays null unless its type is one of the blank
                    // assets.
                    value = !typeof(Object).IsAssignableFrom(ft) ? Serialization.EmptyValue(ft)
                        : engine && !IsBlankAsset(ft) ? null : Make(ft, f.Name, f.DeclaringType.Name, root, holder, target);
                    f.SetValue(target, value);
                }
                if (engine || depth > 6)
                {
                    continue;
                }
                if (value is ScriptableObject so)
                {
                    WireObject(so, null, null, depth + 1);
                }
                else if (value is IList list && !(value is string))
                {
                    Type element = Serialization.ElementType(ft);
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null && Serialization.IsSerializableClass(element))
                        {
                            list[i] = Serialization.Create(element);
                        }
                        else if (!Object.IsAlive(list[i] as Object) && typeof(Object).IsAssignableFrom(element))
                        {
                            // A missing element of an object array or list stays null in Unity,
                            // but here it gets a placeholder keyed by the field name plus its
                            // index, so element 3 of a field uses that field's name followed by 3.
                            list[i] = Make(element, f.Name + i, f.DeclaringType.Name, root, holder, target);
                        }
                        if (list[i] is ScriptableObject || list[i] != null && Serialization.IsSerializableClass(element))
                        {
                            WireObject(list[i], root, holder, depth + 1);
                        }
                    }
                }
                else if (value != null && Serialization.IsSerializableClass(ft))
                {
                    WireObject(value, root, holder, depth + 1);
                    if (ft.IsValueType)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>The placeholder rule for one empty engine-object field; two fields of one owner never share a component.</summary>
        private static Object Make(Type ft, string field, string owner, GameObject root, GameObject holder, object target)
        {
            bool isObject = ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft);
            if (isObject && IsPrefabName(field))
            {
                GameObject prefab = Prefab(owner + "." + field, ft, true);
                return ft == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(ft);
            }
            if (isObject && root != null && typeof(Component).IsAssignableFrom(ft) && !typeof(Transform).IsAssignableFrom(ft))
            {
                bool widget = IsEngineType(ft) || ft.Namespace == "UI";
                Component existing = widget ? (holder != null ? holder.GetComponent(ft) : null) : root.GetComponentInChildren(ft, true);
                if (existing != null && !Serialization.Fields(target.GetType()).Exists(g => ReferenceEquals(g.GetValue(target), existing)))
                {
                    return existing;
                }
            }
            if (isObject)
            {
                if (ft != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(ft) && Concrete(ft) == null)
                {
                    return null;
                }
                GameObject child = holder != null ? new GameObject(field) : new GameObject(true, field);
                if (holder != null)
                {
                    child.transform.SetParent(holder.transform, false);
                }
                Populate(child, owner + "." + field, ft);
                if (ft == typeof(GameObject))
                {
                    return child;
                }
                return typeof(Transform).IsAssignableFrom(ft) ? (Object)child.transform : child.GetComponent(ft);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract)
            {
                ScriptableObject so = ScriptableObject.CreateInstance(ft);
                so.name = field;
                ApplyFieldValues(so);
                return so;
            }
            if (IsBlankAsset(ft))
            {
                Object blank = ft == typeof(Texture) ? new Texture2D() : (Object)Activator.CreateInstance(ft);
                blank.name = field;
                return blank;
            }
            return null;
        }
    }

    /// <summary>Instantiate: copies a hierarchy through its serialized fields, pointing references inside it
    /// at the copies, then wakes the copy if it is active.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Serialization.Create(original.GetType());
                CopyFields(original, copy, new Dictionary<object, object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneObject(source, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map, 0);
                }
            }
            clone.name = source.name + "(Clone)";
            clone.m_asset = true;
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
            }
            // Unity's instantiateInWorldSpace also keeps the source's world rotation and scale;
            // this stub only moves the clone to the source's world position.
            if (worldSpace)
            {
                clone.transform.position = source.transform.position;
            }
            clone.m_asset = false;
            if (clone.activeInHierarchy)
            {
                Lifecycle.Activate(clone);
            }
            return (Object)map[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(true, source.name);
            clone.m_asset = false;
            clone.m_activeSelf = source.m_activeSelf;
            clone.m_placeholder = source.m_placeholder;
            clone.tag = source.tag;
            Transform t = clone.transform;
            t.m_localPosition = source.transform.m_localPosition;
            t.m_localRotation = source.transform.m_localRotation;
            t.m_localScale = source.transform.m_localScale;
            ((RectTransform)t).CopyRectFrom((RectTransform)source.transform);
            map[source] = clone;
            map[source.transform] = t;
            foreach (Component c in source.m_components)
            {
                if (!(c is Transform) && Object.IsAlive(c))
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.m_gameObject = clone;
                    clone.m_components.Add(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform.m_children)
            {
                Transform childClone = CloneObject(child.gameObject, map).transform;
                childClone.m_parent = t;
                t.m_children.Add(childClone);
            }
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Serialization.Fields(source.GetType()))
            {
                f.SetValue(target, CloneValue(f.GetValue(source), f.FieldType, map, depth));
            }
        }

        private static object CloneValue(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return typeof(Object).IsAssignableFrom(type) || depth > 7 ? null : Serialization.EmptyValue(type);
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            if (value is string || type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            Type element = Serialization.ElementType(type);
            if (element != null)
            {
                IList source = (IList)value;
                IList copy = type.IsArray ? Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < source.Count; i++)
                {
                    object v = CloneValue(source[i], element, map, depth + 1);
                    if (type.IsArray)
                    {
                        copy[i] = v;
                    }
                    else
                    {
                        copy.Add(v);
                    }
                }
                return copy;
            }
            object clone = Serialization.Create(type);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }
    }
}
