// A plain stand-in of the Unity engine, for running this game's scripts off Unity: only the
// members that the scripts and the start call. Engine is the host's side, which Unity hides.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    public static float Distance(Vector2 a, Vector2 b) { return MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); }
}

public struct Vector3 {
    public float x, y, z;
    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
}

public struct Quaternion {
    public static Quaternion identity { get { return new Quaternion(); } }
}

public static class Mathf {
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
}

public static class Time {
    public static float time { get; internal set; }
}

public static class Random {
    private static System.Random random = new System.Random();
    public static void InitState(int seed) { random = new System.Random(seed); }
    public static int Range(int minInclusive, int maxExclusive) { return random.Next(minInclusive, maxExclusive); }
}

public class Object {
    public string name;

    // Only components: nothing destroys a whole object.
    public static void Destroy(Object obj) {
        // Removes the component at once, where Unity destroys it only after the current Update
        // loop.
        Component component = (Component)obj;
        component.gameObject.components.Remove(component);
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
        Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
        GameObject clone = copy(original, null, clones);
        // Public fields are copied; those that point into the original point into the clone.
        foreach (KeyValuePair<Object, Object> pair in clones) {
            foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                object value = field.GetValue(pair.Key);
                Object target = value as Object;
                // Only public fields are set, each to the very same value, so a list or other
                // reference the clone holds is shared with the original; Unity copies serialized
                // fields, private ones marked SerializeField too, and gives the clone its own
                // lists.
                field.SetValue(pair.Value, target != null && clones.ContainsKey(target) ? clones[target] : value);
            }
        }
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        // Awake runs on every cloned behaviour even when the clone is inactive; Unity holds Awake
        // back until the object is activated.
        foreach (MonoBehaviour behaviour in clones.Values.OfType<MonoBehaviour>()) behaviour.Call("Awake", null);
        return clone;
    }

    private static GameObject copy(GameObject original, Transform parent, Dictionary<Object, Object> clones) {
        GameObject clone = new GameObject(original.name);
        clone.activeSelf = original.activeSelf;
        clone.transform.parent = parent;
        clones[original] = clone;
        clones[original.transform] = clone.transform;
        foreach (Component component in original.components.Where(c => !(c is Transform))) {
            clones[component] = clone.add((Component)Activator.CreateInstance(component.GetType()));
        }
        foreach (Transform child in original.transform.children) copy(child.gameObject, clone.transform, clones);
        return clone;
    }

    public static T[] FindObjectsOfType<T>() where T : Object {
        return Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().ToArray();
    }
}

public class GameObject : Object {
    internal List<Component> components = new List<Component>();
    public Transform transform { get; private set; }
    public bool activeSelf { get; internal set; }

    public GameObject(string name) {
        this.name = name;
        activeSelf = true;
        transform = add(new Transform());
        Engine.objects.Add(this);
    }

    internal T add<T>(T component) where T : Component {
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T AddComponent<T>() where T : Component, new() {
        T component = add(new T());
        (component as MonoBehaviour)?.Call("Awake", null);
        return component;
    }

    public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
    public void SetActive(bool value) { activeSelf = value; }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }

    public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

    public T GetComponentInChildren<T>() where T : Component {
        return GetComponent<T>() ?? transform.children.Select(child => child.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
    }

    // Private methods too, on every behaviour of the object.
    public void SendMessage(string methodName, object value = null) {
        // A method that no behaviour has is skipped silently, where Unity by default logs an error
        // for a message with no receiver.
        foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList()) behaviour.Call(methodName, value);
    }
}

public class Transform : Component {
    internal List<Transform> children = new List<Transform>();
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;

    // Set once, on a new object.
    public Transform parent { set { value?.children.Add(this); } }
}

public class Behaviour : Component {
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
    internal bool started;
    internal List<IEnumerator> coroutines = new List<IEnumerator>();

    // Runs to its first yield at once; each yielded value then waits one frame.
    public void StartCoroutine(string methodName) {
        IEnumerator routine = (IEnumerator)Call(methodName, null);
        if (routine.MoveNext()) coroutines.Add(routine);
    }

    public void StopAllCoroutines() { coroutines.Clear(); }

    internal object Call(string methodName, object value) {
        MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method == null) return null;
        return method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
    }
}

public class Camera : Behaviour {
    /// <summary>
    /// Any camera on an active object counts here; Unity's main camera is the first enabled one
    /// tagged MainCamera.
    /// </summary>
    public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(); } }

    // One fixed mapping: 100 screen pixels a world unit, the camera at the screen's origin.
    public Vector3 ScreenToWorldPoint(Vector3 point) {
        Vector3 at = transform.position;
        return new Vector3(at.x + point.x / 100, at.y + point.y / 100, at.z + point.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 point) {
        Vector3 at = transform.position;
        return new Vector3((point.x - at.x) * 100, (point.y - at.y) * 100, point.z - at.z);
    }
}

public class BoxCollider2D : Behaviour {
    public Vector2 size;
}

public static class Physics2D {
    // Of the enabled boxes that hold the point, the one with the lowest z.
    public static BoxCollider2D OverlapPoint(Vector2 point) {
        return Object.FindObjectsOfType<BoxCollider2D>()
            .Where(box => box.enabled && Math.Abs(point.x - box.transform.position.x) <= box.size.x / 2 && Math.Abs(point.y - box.transform.position.y) <= box.size.y / 2)
            .OrderBy(box => box.transform.position.z).FirstOrDefault();
    }
}

public class SpriteRenderer : Component { }

public class AudioClip : Object { }

// There is no sound device: Play keeps its clip as the sound played last.
public class AudioSource : Behaviour {
    public AudioClip clip;
    public bool isPlaying;
    public void Play() { isPlaying = true; Engine.LastSound = clip; }
    public void Stop() { isPlaying = false; }
}

public static class Application {
    // There is no browser: the address is kept and printed.
    public static void OpenURL(string url) { Engine.OpenedURL = url; Console.WriteLine("open " + url); }
    /// <summary>
    /// Only sets the flag, and frames go on running; Unity closes the player, and ignores the call
    /// in the editor.
    /// </summary>
    public static void Quit() { Engine.Quitting = true; }
}

// Kept as key=value lines in FilePath, a file outside the repo that the host may point elsewhere,
// so that a saved value lasts to the next start. SetInt writes at once, so Save has nothing left.
public static class PlayerPrefs {
    public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity-stand-in", "PlayerPrefs.txt");

    private static Dictionary<string, int> load() {
        return File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(line => line.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1])) : new Dictionary<string, int>();
    }

    public static int GetInt(string key, int defaultValue = 0) { return load().TryGetValue(key, out int value) ? value : defaultValue; }

    public static void SetInt(string key, int value) {
        Dictionary<string, int> values = load();
        values[key] = value;
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "=" + kv.Value));
    }

    public static void Save() { }
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public enum KeyCode { Escape }

public struct Touch {
    public Vector2 position;
    public TouchPhase phase;
}

public static class Input {
    public static int touchCount { get { return Engine.Touches.Length; } }
    public static Touch GetTouch(int index) { return Engine.Touches[index]; }
    public static bool GetKeyDown(KeyCode key) { return Engine.KeyDown == key; }
}

public static class Engine {
    internal static List<GameObject> objects = new List<GameObject>();
    public static Touch[] Touches = new Touch[0];
    public static KeyCode? KeyDown;
    public static AudioClip LastSound;
    public static string OpenedURL;
    public static bool Quitting;

    public static void Clear() {
        objects.Clear();
        (Touches, KeyDown, LastSound, OpenedURL, Quitting) = (new Touch[0], null, null, null, false);
    }

    // Start on each behaviour not yet started, then Update on each, then one step of each
    // coroutine that ran when the frame began. The touches and key last this frame only.
    public static void Frame(float step) {
        Time.time += step;
        List<MonoBehaviour> behaviours = objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
        var routines = behaviours.SelectMany(b => b.coroutines.Select(routine => (b, routine))).ToList();
        foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started)) {
            behaviour.started = true;
            behaviour.Call("Start", null);
        }
        foreach (MonoBehaviour behaviour in behaviours) behaviour.Call("Update", null);
        foreach (var (behaviour, routine) in routines) {
            if (behaviour.coroutines.Contains(routine) && !routine.MoveNext()) behaviour.coroutines.Remove(routine);
        }
        Touches = new Touch[0];
        KeyDown = null;
    }
}
