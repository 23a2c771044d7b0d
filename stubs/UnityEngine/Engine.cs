// Stand-in for the Unity engine: the scene's live objects and the frame loop that the host drives.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine {
    // The labels that the last frame's OnGUI drew, and the sounds played since the host cleared them.
    public static readonly List<string> Labels = new List<string>();
    public static readonly List<string> Sounds = new List<string>();
    public static bool Quit;

    static readonly List<GameObject> objects = new List<GameObject>();
    static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
    static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    static readonly List<(float due, MonoBehaviour behaviour, string methodName)> invokes = new List<(float, MonoBehaviour, string)>();

    public static void Reset() {
        objects.Clear();
        destroyed.Clear();
        started.Clear();
        invokes.Clear();
        Labels.Clear();
        Sounds.Clear();
        Quit = false;
        Time.time = 0;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    // Puts the game object and its children into the scene.
    public static void Load(GameObject gameObject) {
        objects.Add(gameObject);
        foreach (var child in gameObject.transform.children) Load(child.gameObject);
    }

    // The objects in the scene that are not waiting to be destroyed.
    internal static IEnumerable<GameObject> Live() {
        return objects.Where(o => !destroyed.Contains(o));
    }

    internal static void Destroy(GameObject gameObject) {
        destroyed.Add(gameObject);
        foreach (var child in gameObject.transform.children) Destroy(child.gameObject);
    }

    internal static void Invoke(MonoBehaviour behaviour, string methodName, float time) {
        invokes.Add((Time.time + time, behaviour, methodName));
    }

    public static void Frame() {
        Labels.Clear();
        // Start runs before the first Update, also on behaviours that another Start made.
        List<MonoBehaviour> fresh;
        while ((fresh = Behaviours().Where(b => !started.Contains(b)).ToList()).Count > 0) {
            foreach (var behaviour in fresh) {
                started.Add(behaviour);
                Call(behaviour, "Start");
            }
        }
        foreach (var behaviour in Behaviours().ToList()) Run(behaviour, "Update");
        var due = invokes.Where(i => i.due <= Time.time).ToList();
        invokes.RemoveAll(due.Contains);
        foreach (var invoke in due) Run(invoke.behaviour, invoke.methodName);
        foreach (var behaviour in Behaviours().ToList()) Run(behaviour, "OnGUI");
        foreach (var gameObject in destroyed) {
            gameObject.transform.parentNode?.children.Remove(gameObject.transform);
            objects.Remove(gameObject);
        }
        destroyed.Clear();
        Time.time += Time.deltaTime;
    }

    static IEnumerable<MonoBehaviour> Behaviours() {
        return Live().SelectMany(o => o.components.OfType<MonoBehaviour>());
    }

    // Calls the method on a started, enabled behaviour of a live object.
    static void Run(MonoBehaviour behaviour, string methodName) {
        if (Live().Contains(behaviour.gameObject) && started.Contains(behaviour) && behaviour.enabled) Call(behaviour, methodName);
    }

    static void Call(MonoBehaviour behaviour, string methodName) {
        behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
    }
}
