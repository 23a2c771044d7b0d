// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object {
    /// <summary>
    /// Copies the game object with its children and components into the scene; fields that point
    /// inside the copied hierarchy point at the copies.
    /// </summary>
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
        var copies = new Dictionary<Object, Object>();
        var copy = Copy((GameObject)original, null, copies);
        foreach (var component in copies.Values.OfType<Component>()) {
            for (var type = component.GetType(); type != typeof(Object); type = type.BaseType) {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    var value = field.GetValue(component) as Object;
                    if (value != null && copies.ContainsKey(value)) field.SetValue(component, copies[value]);
                }
            }
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        Engine.Load(copy);
        return copy;
    }

    static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies) {
        var copy = new GameObject(original.name) { tag = original.tag };
        copies[original] = copy;
        copies[original.transform] = copy.transform;
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localRotation = original.transform.localRotation;
        copy.transform.parentNode = parent;
        parent?.children.Add(copy.transform);
        foreach (var component in original.components.Skip(1)) {
            var clone = component.Clone();
            copies[component] = clone;
            copy.components.Add(clone);
        }
        foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform, copies);
        return copy;
    }

    // Takes the game object and its children out of the scene at the end of the frame.
    public static void Destroy(Object obj) {
        // Only a GameObject can be destroyed in this stub, and a component throws on the cast;
        // Unity instead removes just that component.
        if (obj != null) Engine.Destroy((GameObject)obj);
    }
}

public class GameObject : Object {
    public string name;
    public string tag;
    public readonly Transform transform;
    // The transform comes first.
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name) {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new() {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component {
        return components.OfType<T>().FirstOrDefault();
    }

    // Itself first, then its children in order.
    public T GetComponentInChildren<T>() where T : Component {
        var found = GetComponent<T>();
        foreach (var child in transform.children) {
            if (found == null) found = child.gameObject.GetComponentInChildren<T>();
        }
        return found;
    }

    public static GameObject FindGameObjectWithTag(string tag) {
        return FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public static GameObject[] FindGameObjectsWithTag(string tag) {
        // A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        return Engine.Live().Where(o => o.tag == tag).ToArray();
    }
}

public class Component : Object {
    public GameObject gameObject;

    public Transform transform { get { return gameObject.transform; } }

    public T GetComponent<T>() where T : Component {
        return gameObject.GetComponent<T>();
    }

    public T GetComponentInChildren<T>() where T : Component {
        return gameObject.GetComponentInChildren<T>();
    }

    internal virtual Component Clone() {
        return (Component)MemberwiseClone();
    }
}

public class Transform : Component {
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    internal Transform parentNode;
    internal readonly List<Transform> children = new List<Transform>();

    public Vector3 position {
        get { return parentNode == null ? localPosition : parentNode.position + parentNode.rotation * localPosition; }
        set { localPosition = parentNode == null ? value : Quaternion.Inverse(parentNode.rotation) * (value - parentNode.position); }
    }

    public Quaternion rotation {
        get { return parentNode == null ? localRotation : parentNode.rotation * localRotation; }
        set { localRotation = parentNode == null ? value : Quaternion.Inverse(parentNode.rotation) * value; }
    }

    // Setting the parent keeps the world position and rotation.
    public Transform parent {
        get { return parentNode; }
        set {
            var worldPosition = position;
            var worldRotation = rotation;
            parentNode?.children.Remove(this);
            parentNode = value;
            value?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) {
        localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public void Rotate(Vector3 eulers) {
        Rotate(eulers.x, eulers.y, eulers.z);
    }

    public Vector3 TransformDirection(Vector3 direction) {
        return rotation * direction;
    }

    public void LookAt(Vector3 worldPosition) {
        rotation = Quaternion.LookRotation(worldPosition - position);
    }
}

public enum Space { Self }
