// Stand-in for the engine's resources, read from the Resources folder beside the program:
// prefabs and physics materials from JSON, sprites and textures from PNG (the size is read from
// the header), text from CSV or TXT, sounds from WAV (only their names). A missing one is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

public class TextAsset : Object {
    public string text;
}

public class AudioClip : Object {
}

public static class Resources {
    static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

    internal static string folder {
        get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
    }

    public static T Load<T>(string path) where T : Object {
        return (T)Load(path, typeof(T));
    }

    public static Object Load(string path, Type type) {
        string key = type.Name + ":" + path;
        if (!loaded.ContainsKey(key)) {
            loaded[key] = read(Path.Combine(folder, path), type);
        }
        return loaded[key];
    }

    public static T[] LoadAll<T>(string path) where T : Object {
        string dir = Path.Combine(folder, path);
        if (!Directory.Exists(dir)) {
            return new T[0];
        }
        // Only PNG files are listed here, so for a type other than Sprite or Texture2D the result
        // holds what those names load as, often null. Unity loads every asset of the type in the
        // folder.
        return Directory.GetFiles(dir, "*.png").OrderBy(f => f, StringComparer.Ordinal)
            .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).ToArray();
    }

    static Object read(string file, Type type) {
        string name = Path.GetFileName(file);
        if (type == typeof(GameObject)) {
            // The loaded prefab has only a Transform and a file path here. Its components and
            // children exist only in clones made by Instantiate, unlike Unity, where a prefab
            // asset's components can be read.
            return File.Exists(file + ".json") ? new GameObject(name, false) { prefabPath = file + ".json" } : null;
        }
        if (type == typeof(PhysicsMaterial2D)) {
            return File.Exists(file + ".json") ? Prefab.fill(new PhysicsMaterial2D { name = name }, JsonDocument.Parse(File.ReadAllText(file + ".json")).RootElement) : null;
        }
        if (type == typeof(Sprite) || type == typeof(Texture2D)) {
            if (!File.Exists(file + ".png")) {
                return null;
            }
            // The width and height stand big-endian at bytes 16 and 20 of the PNG header.
            byte[] head = new byte[24];
            using (FileStream s = File.OpenRead(file + ".png")) {
                s.ReadExactly(head, 0, 24);
            }
            Texture2D texture = new Texture2D { name = name, width = bigEndian(head, 16), height = bigEndian(head, 20) };
            if (type == typeof(Texture2D)) {
                return texture;
            }
            return new Sprite { name = name, texture = texture, rect = new Rect(0, 0, texture.width, texture.height) };
        }
        if (type == typeof(TextAsset)) {
            foreach (string ext in new string[] { ".csv", ".txt" }) {
                if (File.Exists(file + ext)) {
                    return new TextAsset { name = name, text = File.ReadAllText(file + ext) };
                }
            }
            return null;
        }
        if (type == typeof(AudioClip)) {
            // The clip carries only a name here, with no sound data, unlike a Unity AudioClip.
            return File.Exists(file + ".wav") ? new AudioClip { name = name } : null;
        }
        return null;
    }

    static int bigEndian(byte[] b, int at) {
        return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
    }
}

// Builds objects from prefab JSON: name, tag, layer, active, pos, rot (degrees about z), scale,
// size (makes a RectTransform), components (a type and its field values) and children.
internal static class Prefab {
    internal static bool building;
    static Dictionary<string, Type> types;

    internal static Type componentType(string name) {
        if (types == null) {
            types = new Dictionary<string, Type>();
            foreach (Type t in typeof(Prefab).Assembly.GetTypes()) {
                if (typeof(Component).IsAssignableFrom(t) && !t.IsNested && !types.ContainsKey(t.Name)) {
                    types[t.Name] = t;
                }
            }
        }
        return types[name];
    }

    internal static GameObject instantiate(GameObject prefab) {
        List<Component> made = new List<Component>();
        building = true;
        GameObject root;
        try {
            root = build(JsonDocument.Parse(File.ReadAllText(prefab.prefabPath)).RootElement, null, made);
        } finally {
            building = false;
        }
        root.name += "(Clone)";
        foreach (Component c in made) {
            if (c.gameObject.activeInHierarchy) {
                Engine.awake(c);
            }
        }
        return root;
    }

    static GameObject build(JsonElement e, Transform parent, List<Component> made) {
        GameObject g = new GameObject(text(e, "name", "GameObject"));
        JsonElement v;
        if (e.TryGetProperty("size", out v)) {
            ((RectTransform)g.addComponent(typeof(RectTransform))).sizeDelta = (Vector2)vector(v);
        }
        g.tag = text(e, "tag", "Untagged");
        g.layer = LayerMask.NameToLayer(text(e, "layer", "Default"));
        if (e.TryGetProperty("active", out v)) {
            g.activeSelf = v.GetBoolean();
        }
        if (parent != null) {
            g.transform.SetParent(parent, false);
        }
        if (e.TryGetProperty("pos", out v)) {
            g.transform.localPosition = vector(v);
        }
        if (e.TryGetProperty("rot", out v)) {
            g.transform.localRotation = Quaternion.Euler(0, 0, v.GetSingle());
        }
        if (e.TryGetProperty("scale", out v)) {
            g.transform.localScale = vector(v, 1);
        }
        if (e.TryGetProperty("components", out v)) {
            foreach (JsonElement c in v.EnumerateArray()) {
                Component made1 = g.addComponent(componentType(c.GetProperty("type").GetString()));
                fill(made1, c);
                made.Add(made1);
            }
        }
        if (e.TryGetProperty("children", out v)) {
            foreach (JsonElement c in v.EnumerateArray()) {
                build(c, g.transform, made);
            }
        }
        return g;
    }

    static string text(JsonElement e, string key, string otherwise) {
        JsonElement v;
        return e.TryGetProperty(key, out v) ? v.GetString() : otherwise;
    }

    static Vector3 vector(JsonElement v, float z = 0) {
        float[] f = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
        return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : z);
    }

    // Sets each named field or property; a string for an asset type is a resource path.
    internal static T fill<T>(T target, JsonElement e) {
        foreach (JsonProperty p in e.EnumerateObject()) {
            if (p.Name == "type") {
                continue;
            }
            for (Type t = target.GetType(); t != null; t = t.BaseType) {
                const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(p.Name, all);
                if (f != null) {
                    f.SetValue(target, value(p.Value, f.FieldType));
                    break;
                }
                PropertyInfo prop = t.GetProperty(p.Name, all);
                if (prop != null && prop.CanWrite) {
                    prop.SetValue(target, value(p.Value, prop.PropertyType));
                    break;
                }
            }
        }
        return target;
    }

    static object value(JsonElement v, Type type) {
        if (typeof(Object).IsAssignableFrom(type) && v.ValueKind == JsonValueKind.String) {
            return Resources.Load(v.GetString(), type);
        }
        if (type.IsEnum) {
            return Enum.Parse(type, v.GetString());
        }
        if (type == typeof(Vector2) || type == typeof(Vector2?)) {
            return (Vector2)vector(v);
        }
        if (type == typeof(Vector3)) {
            return vector(v);
        }
        if (type == typeof(Vector2[])) {
            return v.EnumerateArray().Select(x => (Vector2)vector(x)).ToArray();
        }
        return JsonSerializer.Deserialize(v.GetRawText(), type, new JsonSerializerOptions { IncludeFields = true });
    }
}

}
