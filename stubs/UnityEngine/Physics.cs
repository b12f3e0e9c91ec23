// Stand-in for the engine's 2D physics, kept plain: dynamic bodies move by their forces and
// velocity (no gravity), colliders are rectangles in world space, and a pair of colliders that
// starts to overlap is told so once. Nothing is pushed apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class PhysicsMaterial2D : Object {
    public float bounciness;
    public float friction = 0.4f;
}

public class Rigidbody2D : Component {
    public Vector2 velocity;
    public bool isKinematic;
    public bool fixedAngle;
    public float mass = 1;
    public float angularDrag = 0.05f;
    Vector2 force;

    public void AddForce(Vector2 f) {
        force += f;
    }

    /// <summary>
    /// Torque is ignored here. In Unity it changes the body's angular velocity.
    /// </summary>
    public void AddTorque(float torque) {
    }

    /// <summary>
    /// Mass scales the force here, but drag, angularDrag and fixedAngle play no part, unlike Unity.
    /// </summary>
    internal void step(float dt) {
        if (!isKinematic) {
            velocity += force * (dt / mass);
            transform.position += (Vector3)(velocity * dt);
        }
        force = new Vector2();
    }
}

public class Collision2D {
    public Collider2D collider;
    public Rigidbody2D rigidbody;

    public GameObject gameObject {
        get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; }
    }
}

public abstract class Collider2D : Behaviour {
    public bool isTrigger;
    public PhysicsMaterial2D sharedMaterial;

    public Rigidbody2D attachedRigidbody {
        get {
            for (Transform t = transform; t != null; t = t.parent) {
                Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                if (body != null) {
                    return body;
                }
            }
            return null;
        }
    }

    // The collider's rectangle in its object's units.
    internal abstract Bounds shape { get; }

    internal Bounds spriteShape {
        get {
            SpriteRenderer r = GetComponent<SpriteRenderer>();
            return r == null || r.sprite == null ? new Bounds() : r.sprite.bounds;
        }
    }

    internal Bounds worldBounds {
        get { return transform.worldBox(shape); }
    }
}

public class BoxCollider2D : Collider2D {
    Vector2? boxSize;

    // Without a size of its own the box takes its sprite's.
    public Vector2 size {
        get { return boxSize ?? (Vector2)spriteShape.size; }
        set { boxSize = value; }
    }

    internal override Bounds shape { get { return new Bounds(Vector3.zero, size); } }
}

public class CircleCollider2D : Collider2D {
    public float radius = 0.5f;

    /// <summary>
    /// The circle is treated as its bounding square here, so its corners meet things that a circle
    /// in Unity would miss.
    /// </summary>
    internal override Bounds shape { get { return new Bounds(Vector3.zero, new Vector3(radius * 2, radius * 2)); } }
}

public class PolygonCollider2D : Collider2D {
    List<Vector2[]> paths;

    // Without points of its own the polygon takes its sprite's outline.
    List<Vector2[]> outline {
        get {
            if (paths != null) {
                return paths;
            }
            Bounds b = spriteShape;
            return new List<Vector2[]> { new Vector2[] {
                new Vector2(b.min.x, b.min.y), new Vector2(b.min.x, b.max.y),
                new Vector2(b.max.x, b.max.y), new Vector2(b.max.x, b.min.y) } };
        }
    }

    public int pathCount {
        get { return outline.Count; }
        set {
            paths = new List<Vector2[]>();
            for (int i = 0; i < value; i++) {
                paths.Add(new Vector2[0]);
            }
        }
    }

    public Vector2[] points {
        get { return outline[0]; }
        set { paths = new List<Vector2[]> { value }; }
    }

    public Vector2[] GetPath(int index) {
        return (Vector2[])outline[index].Clone();
    }

    public void SetPath(int index, Vector2[] points) {
        paths = outline;
        paths[index] = points;
    }

    /// <summary>
    /// The polygon is treated as one rectangle around all its points here. Unity tests the
    /// polygon's own outline.
    /// </summary>
    internal override Bounds shape {
        get {
            Vector3[] all = outline.SelectMany(p => p).Select(p => (Vector3)p).ToArray();
            return all.Length == 0 ? new Bounds() : Bounds.around(all);
        }
    }
}

public static class LayerMask {
    static readonly string[] names = {
        "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
        "normalPlayer", "drillPlayer", "enemy", "breakRock",
    };

    public static int NameToLayer(string name) {
        return Array.IndexOf(names, name);
    }
}

public static class Physics2D {
    static HashSet<int> ignoredLayers = new HashSet<int>();
    static HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>();
    static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
    static HashSet<(GameObject, string, Collider2D)> told = new HashSet<(GameObject, string, Collider2D)>();

    public static void IgnoreLayerCollision(int a, int b, bool ignore = true) {
        foreach (int key in new int[] { a * 32 + b, b * 32 + a }) {
            if (ignore) {
                ignoredLayers.Add(key);
            } else {
                ignoredLayers.Remove(key);
            }
        }
    }

    public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) {
        if (ignore) {
            ignoredPairs.Add((a, b));
            ignoredPairs.Add((b, a));
        } else {
            ignoredPairs.Remove((a, b));
            ignoredPairs.Remove((b, a));
        }
    }

    static bool parted(Collider2D a, Collider2D b) {
        return ignoredLayers.Contains(a.gameObject.layer * 32 + b.gameObject.layer) || ignoredPairs.Contains((a, b));
    }

    // Moves the bodies, then tells each pair of colliders that has started to overlap.
    internal static void step(float dt) {
        foreach (GameObject g in Engine.objects.ToArray()) {
            if (g.activeInHierarchy) {
                foreach (Rigidbody2D body in g.GetComponents<Rigidbody2D>()) {
                    body.step(dt);
                }
            }
        }
        List<Collider2D> colliders = Engine.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();
        List<Bounds> boxes = colliders.Select(c => c.worldBounds).ToList();
        List<Rigidbody2D> bodies = colliders.Select(c => c.attachedRigidbody).ToList();
        HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
        told.Clear();
        for (int i = 0; i < colliders.Count; i++) {
            for (int j = i + 1; j < colliders.Count; j++) {
                Collider2D a = colliders[i], b = colliders[j];
                if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] || !boxes[i].overlaps2D(boxes[j])) {
                    continue;
                }
                // The pair is checked again here, as an earlier contact in this step may have
                // parted their layers or disabled one of them.
                if (a.destroyed || b.destroyed || !a.enabled || !b.enabled || parted(a, b)) {
                    continue;
                }
                now.Add((a, b));
                if (!touching.Contains((a, b))) {
                    contact(a, bodies[i], b, bodies[j]);
                }
            }
        }
        touching = now;
    }

    /// <summary>
    /// Only enter messages are sent here. Unity also sends Stay and Exit messages for touching
    /// pairs.
    /// </summary>
    static void contact(Collider2D a, Rigidbody2D bodyA, Collider2D b, Rigidbody2D bodyB) {
        if (a.isTrigger || b.isTrigger) {
            tell(a, bodyA, "OnTriggerEnter2D", b, b);
            tell(b, bodyB, "OnTriggerEnter2D", a, a);
        } else if ((bodyA != null && !bodyA.isKinematic) || (bodyB != null && !bodyB.isKinematic)) {
            tell(a, bodyA, "OnCollisionEnter2D", b, new Collision2D { collider = b, rigidbody = bodyB });
            tell(b, bodyB, "OnCollisionEnter2D", a, new Collision2D { collider = a, rigidbody = bodyA });
        }
    }

    // Sent to the collider's object and to its body's object; an object hears of the same other
    // collider once a step, however many of its colliders meet it.
    static void tell(Collider2D c, Rigidbody2D body, string message, Collider2D other, object arg) {
        foreach (GameObject g in new GameObject[] { c.gameObject, body == null ? null : body.gameObject }) {
            if (g != null && told.Add((g, message, other))) {
                Engine.send(g, message, arg);
            }
        }
    }
}

}
