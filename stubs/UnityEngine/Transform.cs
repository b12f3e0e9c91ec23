// Stand-in for the engine's Transform and RectTransform: a parent, ordered children and local
// position, rotation and scale, from which the world values are worked out.
using System.Collections.Generic;

namespace UnityEngine {

public class Transform : Component {
    internal Transform parentTransform;
    internal List<Transform> children = new List<Transform>();

    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent {
        get { return parentTransform; }
        set { SetParent(value, true); }
    }

    public int childCount { get { return children.Count; } }

    public Transform GetChild(int index) {
        return children[index];
    }

    public Transform FindChild(string name) {
        return children.Find(c => c.name == name);
    }

    public void SetParent(Transform p, bool worldPositionStays = true) {
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        if (!ReferenceEquals(parentTransform, null)) {
            parentTransform.children.Remove(this);
        }
        parentTransform = ReferenceEquals(p, null) || p.destroyed ? null : p;
        if (parentTransform != null) {
            parentTransform.children.Add(this);
        }
        if (worldPositionStays) {
            position = pos;
            localRotation = parentTransform == null ? rot : Quaternion.Inverse(parentTransform.rotation) * rot;
            Vector3 ps = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
            localScale = new Vector3(divide(scale.x, ps.x), divide(scale.y, ps.y), divide(scale.z, ps.z));
        }
    }

    static float divide(float a, float b) {
        return b == 0 ? 0 : a / b;
    }

    public Vector3 position {
        get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
        set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
    }

    public Quaternion rotation {
        get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
    }

    public Vector3 lossyScale {
        get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
    }

    public Vector3 TransformPoint(Vector3 p) {
        Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
        return parentTransform == null ? v : parentTransform.TransformPoint(v);
    }

    public Vector3 InverseTransformPoint(Vector3 p) {
        Vector3 v = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
        v = Quaternion.Inverse(localRotation) * (v - localPosition);
        return new Vector3(divide(v.x, localScale.x), divide(v.y, localScale.y), divide(v.z, localScale.z));
    }

    public Vector3 TransformVector(Vector3 v) {
        v = localRotation * Vector3.Scale(localScale, v);
        return parentTransform == null ? v : parentTransform.TransformVector(v);
    }

    // A local rectangle's corners in world space: bottom left, top left, top right, bottom right.
    internal Vector3[] worldCorners(Bounds local) {
        Vector3 lo = local.min, hi = local.max;
        return new Vector3[] {
            TransformPoint(new Vector3(lo.x, lo.y)), TransformPoint(new Vector3(lo.x, hi.y)),
            TransformPoint(new Vector3(hi.x, hi.y)), TransformPoint(new Vector3(hi.x, lo.y)),
        };
    }

    // The world box around a local rectangle.
    internal Bounds worldBox(Bounds local) {
        return Bounds.around(worldCorners(local));
    }

    public void Rotate(float x, float y, float z) {
        localRotation = localRotation * Quaternion.Euler(x, y, z);
    }

    public void Rotate(Vector3 angles) {
        Rotate(angles.x, angles.y, angles.z);
    }
}

public class RectTransform : Transform {
    public Vector2 sizeDelta = new Vector2(100, 100);

    // Takes the place of the object's plain Transform, keeping its values and family.
    internal void takeOver(Transform old) {
        localPosition = old.localPosition;
        localRotation = old.localRotation;
        localScale = old.localScale;
        parentTransform = old.parentTransform;
        if (parentTransform != null) {
            parentTransform.children[parentTransform.children.IndexOf(old)] = this;
        }
        children = old.children;
        foreach (Transform c in children) {
            c.parentTransform = this;
        }
    }

    // Around the centre pivot.
    public void GetWorldCorners(Vector3[] corners) {
        worldCorners(new Bounds(Vector3.zero, sizeDelta)).CopyTo(corners, 0);
    }
}

}
