// Stand-in for the engine's renderer: nothing is drawn. Sprites (100 pixels to a unit, pivot at
// the centre) and meshes give a renderer its bounds in world space, and a renderer is visible
// where those bounds meet the main camera's view.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class Texture2D : Object {
    public int width, height;

    public Color GetPixel(int x, int y) {
        // Every pixel reads as clear here, unlike Unity, which returns the texture's colour at
        // that pixel.
        return Color.clear;
    }
}

public class Sprite : Object {
    public Texture2D texture;
    public Rect rect;

    public Bounds bounds {
        get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100, rect.height / 100, 0)); }
    }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
        // The pivot is ignored here, so the sprite's bounds are always centred at 100 pixels to a
        // unit. In Unity, the pivot and pixels per unit set the bounds.
        return new Sprite { texture = texture, rect = rect, name = texture.name };
    }
}

public class Shader : Object {
    public static Shader Find(string name) {
        return new Shader { name = name };
    }
}

public class Material : Object {
    public Color color = Color.white;
    public Shader shader;

    public Material(Shader shader) {
        this.shader = shader;
    }

    public void SetTexture(string name, Texture2D texture) {
    }
}

public class Mesh : Object {
    public Vector3[] vertices = new Vector3[0];
    public Vector2[] uv;
    public int[] triangles;
    public int subMeshCount;
    public Bounds bounds;

    public void SetTriangles(int[] indices, int submesh) {
    }

    public void RecalculateBounds() {
        bounds = vertices.Length == 0 ? new Bounds() : Bounds.around(vertices);
    }

    public void RecalculateNormals() {
    }

    public void Optimize() {
    }
}

public class MeshFilter : Component {
    public Mesh mesh;
}

public class Renderer : Component {
    public bool enabled = true;
    public string sortingLayerName = "Default";
    public int sortingOrder;
    public Material[] materials;
    Material ownMaterial;

    public Material material {
        get {
            if (ownMaterial == null) {
                ownMaterial = new Material(null);
            }
            return ownMaterial;
        }
        set { ownMaterial = value; }
    }

    // The local rectangle that the renderer covers, in its object's units.
    internal virtual Bounds localBounds { get { return new Bounds(); } }

    public Bounds bounds {
        get { return transform.worldBox(localBounds); }
    }

    /// <summary>
    /// Only the main camera counts here. In Unity, a renderer is visible when any camera, the
    /// editor's included, shows it.
    /// </summary>
    public bool isVisible {
        get {
            Camera cam = Camera.main;
            if (!enabled || destroyed || !gameObject.activeInHierarchy || cam == null) {
                return false;
            }
            Bounds b = bounds, view = cam.view;
            return b.min.x <= view.max.x && view.min.x <= b.max.x && b.min.y <= view.max.y && view.min.y <= b.max.y;
        }
    }
}

public class SpriteRenderer : Renderer {
    public Sprite sprite;

    internal override Bounds localBounds {
        get { return sprite == null ? new Bounds() : sprite.bounds; }
    }
}

public class MeshRenderer : Renderer {
    internal override Bounds localBounds {
        get {
            MeshFilter f = GetComponent<MeshFilter>();
            return f == null || f.mesh == null ? new Bounds() : f.mesh.bounds;
        }
    }
}

public enum ScreenOrientation { Portrait, LandscapeLeft }

public static class SleepTimeout {
    public const int NeverSleep = -1;
}

// The phone's screen: 720 x 1280 pixels at 320 dpi.
public static class Screen {
    public static int width { get { return 720; } }
    public static int height { get { return 1280; } }
    public static float dpi { get { return 320; } }
    public static ScreenOrientation orientation;
    public static int sleepTimeout;
}

public class Camera : Behaviour {
    public bool orthographic = true;
    public float orthographicSize = 5;

    public static Camera main {
        get {
            GameObject g = Engine.objects.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>() != null);
            return g == null ? null : g.GetComponent<Camera>();
        }
    }

    public float aspect { get { return (float)Screen.width / Screen.height; } }
    public int pixelHeight { get { return Screen.height; } }

    public Vector3 ScreenToWorldPoint(Vector3 p) {
        Vector3 c = transform.position;
        return new Vector3(
            c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
            c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize,
            c.z + p.z);
    }

    internal Vector3 WorldToScreenPoint(Vector3 p) {
        Vector3 c = transform.position;
        return new Vector3(
            ((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
            ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height,
            p.z - c.z);
    }

    // What the camera shows, in world units.
    internal Bounds view {
        get {
            Vector3 c = transform.position;
            return new Bounds(new Vector3(c.x, c.y), new Vector3(2 * orthographicSize * aspect, 2 * orthographicSize, 0));
        }
    }
}

}
