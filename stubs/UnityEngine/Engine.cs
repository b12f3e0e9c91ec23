// Stand-in for the engine's player loop. Each frame of 1/60 s: touch events; then, while time
// runs, FixedUpdate and the physics step; Start for new behaviours; Update; coroutines;
// animators, animations and particles; LateUpdate; and last the objects destroyed in the frame.
// Messages reach private methods too; an exception in one is printed and the frame goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public static class Engine {
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static List<Coroutine> coroutines = new List<Coroutine>();
    static List<Object> doomed = new List<Object>();
    static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static GameObject touched;
    static Queue<Action> touches = new Queue<Action>();

    public static bool quitting { get { return Application.quitting; } }

    internal static MethodInfo findMethod(Type type, string name) {
        MethodInfo m;
        if (!methods.TryGetValue((type, name), out m)) {
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            }
            methods[(type, name)] = m;
        }
        return m;
    }

    // Calls the message on one behaviour, with the argument where the method takes one.
    static void call(MonoBehaviour b, string message, object arg) {
        MethodInfo m = findMethod(b.GetType(), message);
        if (m == null) {
            return;
        }
        try {
            m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { arg });
        } catch (TargetInvocationException e) {
            Console.Error.WriteLine(e.InnerException);
        }
    }

    // Whether one of the object's behaviours takes touches.
    internal static bool listens(GameObject g) {
        return g.GetComponents<MonoBehaviour>().Any(b => findMethod(b.GetType(), "OnMouseDown") != null);
    }

    // Sends the message to the running behaviours of one object, in the order they were added.
    internal static void send(GameObject g, string message, object arg) {
        foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>()) {
            if (b.running) {
                call(b, message, arg);
            }
        }
    }

    internal static void awake(Component c) {
        if (c is ParticleSystem && ((ParticleSystem)c).playOnAwake && !((ParticleSystem)c).playing) {
            ((ParticleSystem)c).Play();
        }
        MonoBehaviour b = c as MonoBehaviour;
        if (b != null && !b.awoken) {
            b.awoken = true;
            call(b, "Awake", null);
        }
    }

    internal static void awakeTree(GameObject g) {
        foreach (Component c in g.components.ToArray()) {
            awake(c);
        }
        foreach (Transform child in g.transform.children.ToArray()) {
            if (child.gameObject.activeSelf) {
                awakeTree(child.gameObject);
            }
        }
    }

    internal static void destroyLater(Object o) {
        doomed.Add(o);
    }

    internal static void destroyNow(Object o) {
        if (o.destroyed) {
            return;
        }
        GameObject g = o as GameObject;
        if (g == null) {
            Component c = (Component)o;
            retire(c, c.gameObject.activeInHierarchy);
            c.gameObject.components.Remove(c);
            return;
        }
        foreach (Transform child in g.transform.children.ToArray()) {
            destroyNow(child.gameObject);
        }
        bool active = g.activeInHierarchy;
        foreach (Component c in g.components.ToArray()) {
            retire(c, active);
        }
        g.transform.SetParent(null, false);
        g.destroyed = true;
        objects.Remove(g);
    }

    // A behaviour on an active object hears OnDestroy before it goes.
    static void retire(Component c, bool active) {
        if (c is MonoBehaviour && active) {
            // OnDestroy is skipped here for a behaviour whose object is inactive when destroyed,
            // unlike Unity, which calls it for any object that has once been active.
            call((MonoBehaviour)c, "OnDestroy", null);
        }
        c.destroyed = true;
        behaviours.Remove(c as MonoBehaviour);
    }

    // Touches are taken in the next frame; the touched object hears OnMouseDown, then OnMouseUp.
    public static void touchDown(GameObject target, Vector3 screenPosition) {
        // Touches go through a queue, and a frame runs only one queued action, so a down and an up
        // queued together reach the game in two separate frames.
        touches.Enqueue(() => {
            Input.touchedThisFrame = true;
            Input.touchPosition = screenPosition;
            touched = target;
            if (target != null) {
                send(target, "OnMouseDown", null);
            }
        });
    }

    public static void touchUp() {
        touches.Enqueue(() => {
            if (touched != null) {
                send(touched, "OnMouseUp", null);
            }
            touched = null;
        });
    }

    // The active object of that name that has a collider, the newest first.
    public static GameObject touchable(string name) {
        return objects.LastOrDefault(g => g.name == name && g.activeInHierarchy && g.GetComponents<Collider2D>().Any(c => c.enabled));
    }

    // The newest active object with a collider under a screen point that listens to touches.
    public static GameObject touchableAt(Vector3 screenPosition) {
        Vector3 p = Camera.main.ScreenToWorldPoint(screenPosition);
        return objects.LastOrDefault(g => g.activeInHierarchy && listens(g)
            && g.GetComponents<Collider2D>().Any(c => c.enabled && c.worldBounds.overlaps2D(new Bounds(p, new Vector3(0.01f, 0.01f)))));
    }

    public static Vector3 screenPoint(GameObject g) {
        return Camera.main.WorldToScreenPoint(g.transform.position);
    }

    internal static void step(Coroutine c) {
        try {
            c.step();
        } catch (Exception e) {
            Console.Error.WriteLine(e);
            c.done = true;
        }
    }

    static MonoBehaviour[] live() {
        return behaviours.Where(b => b.running).ToArray();
    }

    static void startNew() {
        MonoBehaviour[] fresh;
        while ((fresh = behaviours.Where(b => !b.started && b.running).ToArray()).Length > 0) {
            foreach (MonoBehaviour b in fresh) {
                b.started = true;
                call(b, "Start", null);
            }
        }
    }

    public static void frame() {
        Input.touchedThisFrame = false;
        // Only one touch action is taken per frame; any others wait in the queue for the frames
        // that follow.
        if (touches.Count > 0) {
            touches.Dequeue()();
        }
        startNew();
        // FixedUpdate runs exactly once per frame here, with the physics stepped by the frame's
        // delta, unlike Unity, which runs it zero or more times at its own fixed rate.
        if (Time.timeScale > 0) {
            foreach (MonoBehaviour b in live()) {
                if (b.running) {
                    call(b, "FixedUpdate", null);
                }
            }
            Physics2D.step(Time.deltaTime);
            startNew();
        }
        foreach (MonoBehaviour b in live()) {
            if (b.running && b.started) {
                call(b, "Update", null);
            }
        }
        Input.pressed.Clear();
        // A coroutine whose owner is not running is held here and resumes later, unlike Unity,
        // where disabling a behaviour leaves its coroutines going and deactivating its object
        // stops them.
        foreach (Coroutine c in coroutines.ToArray()) {
            if (c.owner.destroyed) {
                c.done = true;
            } else if (!c.done && c.owner.running) {
                step(c);
            }
        }
        coroutines.RemoveAll(c => c.done);
        foreach (GameObject g in objects.ToArray()) {
            if (!g.activeInHierarchy) {
                continue;
            }
            foreach (Component c in g.components.ToArray()) {
                if (c is Animator && ((Animator)c).running) {
                    ((Animator)c).tick(Time.deltaTime);
                } else if (c is Animation && ((Animation)c).running) {
                    ((Animation)c).tick(Time.deltaTime);
                } else if (c is ParticleSystem) {
                    ((ParticleSystem)c).tick(Time.deltaTime);
                }
            }
        }
        foreach (MonoBehaviour b in live()) {
            if (b.running && b.started) {
                call(b, "LateUpdate", null);
            }
        }
        while (doomed.Count > 0) {
            Object[] now = doomed.ToArray();
            doomed.Clear();
            foreach (Object o in now) {
                destroyNow(o);
            }
        }
    }
}

}
