// Stand-in for the engine's objects: Object, GameObject, Component, Behaviour, MonoBehaviour and
// coroutines. A destroyed object compares equal to null, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public class Object {
    internal bool destroyed;
    string objectName = "";

    public virtual string name {
        get { return objectName; }
        set { objectName = value; }
    }

    static bool isNull(Object o) {
        return ReferenceEquals(o, null) || o.destroyed;
    }

    public static bool operator ==(Object a, Object b) {
        if (isNull(a) || isNull(b)) {
            return isNull(a) && isNull(b);
        }
        return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) {
        return !(a == b);
    }

    public static implicit operator bool(Object o) {
        return !isNull(o);
    }

    public override bool Equals(object o) {
        // Equals compares references only here, so a destroyed object never equals null through
        // Equals, unlike Unity, where Equals follows the same null rule as ==.
        return ReferenceEquals(this, o);
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    // Takes effect at the end of the frame.
    public static void Destroy(Object o) {
        if (!isNull(o)) {
            Engine.destroyLater(o);
        }
    }

    public static void DestroyImmediate(Object o) {
        if (!isNull(o)) {
            Engine.destroyNow(o);
        }
    }

    public static Object Instantiate(Object original) {
        // Only a prefab loaded through Resources can be copied here, because anything that is not
        // a GameObject fails the cast. Unity clones any object, including scene objects and
        // components.
        return Prefab.instantiate((GameObject)original);
    }

    public static Object[] FindObjectsOfType(Type type) {
        List<Object> found = new List<Object>();
        foreach (GameObject g in Engine.objects.ToArray()) {
            if (!g.activeInHierarchy) {
                continue;
            }
            if (type == typeof(GameObject)) {
                found.Add(g);
            } else {
                found.AddRange(g.components.Where(c => type.IsInstanceOfType(c)));
            }
        }
        return found.ToArray();
    }
}

public sealed class GameObject : Object {
    internal List<Component> components = new List<Component>();
    internal Transform transformComponent;
    internal bool activeSelf = true;
    internal string prefabPath;

    public string tag = "Untagged";
    public int layer;
    public bool isStatic;

    public GameObject() : this("New Game Object") {
    }

    public GameObject(string name) : this(name, true) {
    }

    // A loaded prefab is an asset: it stays out of the scene and only names its file.
    internal GameObject(string name, bool inScene) {
        this.name = name;
        transformComponent = new Transform();
        attach(transformComponent);
        if (inScene) {
            Engine.objects.Add(this);
        }
    }

    public Transform transform { get { return transformComponent; } }
    public GameObject gameObject { get { return this; } }

    public bool activeInHierarchy {
        get {
            Transform p = transform.parent;
            return activeSelf && (ReferenceEquals(p, null) || p.gameObject.activeInHierarchy);
        }
    }

    public void SetActive(bool value) {
        activeSelf = value;
        if (value && activeInHierarchy) {
            Engine.awakeTree(this);
        }
    }

    void attach(Component c) {
        c.owner = this;
        components.Add(c);
    }

    public T AddComponent<T>() where T : Component {
        return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(string typeName) {
        return AddComponent(Prefab.componentType(typeName));
    }

    public Component AddComponent(Type type) {
        Component c = addComponent(type);
        if (!Prefab.building && activeInHierarchy) {
            Engine.awake(c);
        }
        return c;
    }

    // Adds the component without waking it; a RectTransform takes the Transform's place.
    internal Component addComponent(Type type) {
        Component c = (Component)Activator.CreateInstance(type, true);
        if (c is RectTransform) {
            RectTransform rect = (RectTransform)c;
            rect.takeOver(transformComponent);
            components[components.IndexOf(transformComponent)] = rect;
            rect.owner = this;
            transformComponent.destroyed = true;
            transformComponent = rect;
            return rect;
        }
        attach(c);
        if (c is MonoBehaviour) {
            Engine.behaviours.Add((MonoBehaviour)c);
        }
        return c;
    }

    public T GetComponent<T>() where T : Component {
        return (T)GetComponent(typeof(T));
    }

    public Component GetComponent(Type type) {
        foreach (Component c in components) {
            if (type.IsInstanceOfType(c) && !c.destroyed) {
                return c;
            }
        }
        return null;
    }

    public T[] GetComponents<T>() where T : Component {
        return components.OfType<T>().Where(c => !c.destroyed).ToArray();
    }

    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
    public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    public Animation animation { get { return GetComponent<Animation>(); } }

    public static GameObject FindGameObjectWithTag(string tag) {
        // A tag that is not defined gives null in this stub, unlike Unity, which throws.
        return Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }
}

public class Component : Object {
    internal GameObject owner;

    public GameObject gameObject { get { return owner; } }
    public Transform transform { get { return owner.transform; } }

    public override string name {
        get { return owner.name; }
        set { owner.name = value; }
    }

    public string tag {
        get { return owner.tag; }
        set { owner.tag = value; }
    }

    public T GetComponent<T>() where T : Component {
        return owner.GetComponent<T>();
    }

    public Renderer renderer { get { return owner.renderer; } }
    public Collider2D collider2D { get { return owner.collider2D; } }
    public ParticleSystem particleSystem { get { return owner.particleSystem; } }
    public Animation animation { get { return owner.animation; } }
}

public class Behaviour : Component {
    public bool enabled = true;

    internal bool running {
        get { return enabled && !destroyed && owner.activeInHierarchy; }
    }
}

public class Coroutine {
    internal MonoBehaviour owner;
    internal string methodName;
    internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal Coroutine waitFor;
    internal bool done;

    // Runs until the next yield; a yielded coroutine is waited for, a yielded enumerator is run
    // inside this one.
    internal void step() {
        if (waitFor != null && !waitFor.done) {
            return;
        }
        waitFor = null;
        while (stack.Count > 0) {
            IEnumerator top = stack.Peek();
            if (!top.MoveNext()) {
                stack.Pop();
                continue;
            }
            if (top.Current is Coroutine) {
                waitFor = (Coroutine)top.Current;
                if (waitFor.done) {
                    continue;
                }
            } else if (top.Current is IEnumerator) {
                stack.Push((IEnumerator)top.Current);
                continue;
            }
            return;
        }
        done = true;
    }
}

public class MonoBehaviour : Behaviour {
    internal bool awoken, started;

    public Coroutine StartCoroutine(IEnumerator routine) {
        return startCoroutine(routine, null);
    }

    public Coroutine StartCoroutine(string methodName, object value = null) {
        MethodInfo m = Engine.findMethod(GetType(), methodName);
        object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { value };
        return startCoroutine((IEnumerator)m.Invoke(this, args), methodName);
    }

    Coroutine startCoroutine(IEnumerator routine, string methodName) {
        Coroutine c = new Coroutine { owner = this, methodName = methodName };
        c.stack.Push(routine);
        Engine.step(c);
        if (!c.done) {
            Engine.coroutines.Add(c);
        }
        return c;
    }

    public void StopCoroutine(string methodName) {
        foreach (Coroutine c in Engine.coroutines) {
            if (c.owner == this && c.methodName == methodName) {
                c.done = true;
            }
        }
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute {
}

[AttributeUsage(AttributeTargets.Class)]
public class ExecuteInEditMode : Attribute {
}

}
