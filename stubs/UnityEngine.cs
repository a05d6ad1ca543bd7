// Stand-in for the Unity engine: only what src/ calls, plus the frame loop and scene start a host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public class Object
{
    internal bool destroyed;
    public string name;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
    {
        var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
        copy.SetActive(original.activeSelf);
        copy.transform.parent = parent;
        copy.transform.position = position;
        // Copies only this object's own components, not its children, and ignores rotation, unlike
        // Unity, which clones the whole hierarchy.
        foreach (var component in original.components.Where(c => c is not Transform))
        {
            copy.components.Add(component.CopyTo(copy));
        }
        return copy;
    }

    /// <summary>
    /// Takes effect at once here, unlike Unity, which destroys at the end of the frame; a destroyed
    /// object's children also stay in the scene, where Unity destroys them too.
    /// </summary>
    public static void Destroy(Object obj)
    {
        obj.destroyed = true;
        if (obj is GameObject gameObject)
        {
            Engine.objects.Remove(gameObject);
            gameObject.components.ForEach(c => c.destroyed = true);
        }
    }

    // Nothing outlives Engine.NewScene: it stands for a fresh start of the game.
    public static void DontDestroyOnLoad(Object target)
    {
    }

    public static bool operator ==(Object a, Object b)
    {
        bool aGone = a is null || a.destroyed;
        bool bGone = b is null || b.destroyed;
        return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => activeSelf = value;

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    /// <summary>
    /// A message that no component handles passes silently here, while Unity by default logs an
    /// error.
    /// </summary>
    public void SendMessage(string methodName, object value)
    {
        foreach (var component in components.ToList())
        {
            component.GetType().GetMethod(methodName, Engine.Flags)?.Invoke(component, new[] { value });
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component CopyTo(GameObject owner)
    {
        var copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        return copy;
    }
}

public class Behaviour : Component
{
}

public class MonoBehaviour : Behaviour
{
    // 0: Awake is due, 1: Start is due, 2: running.
    internal int stage;

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            Engine.coroutines.Add(routine);
        }
    }
}

public class Transform : Component
{
    Transform parentTransform;
    Vector3 localPosition;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            var world = position;
            parentTransform = value;
            position = world;
        }
    }

    public Vector3 position
    {
        get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
        set => localPosition = parentTransform == null ? value : value - parentTransform.position;
    }

    public void Translate(Vector3 translation) => position += translation;
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 up => new Vector2(0, 1);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Vector3
{
    public float x, y;

    public Vector3(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector3 right => new Vector3(1, 0);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y);
}

public struct Quaternion
{
    public static Quaternion identity => new Quaternion();
}

public enum RigidbodyType2D
{
    Dynamic,
    Static
}

public class Rigidbody2D : Component
{
    RigidbodyType2D type;
    public Vector2 velocity;
    public float angularVelocity;

    public RigidbodyType2D bodyType
    {
        get => type;
        set
        {
            type = value;
            if (value == RigidbodyType2D.Static)
            {
                velocity = new Vector2(0, 0);
                angularVelocity = 0;
            }
        }
    }

    public void AddForce(Vector2 force)
    {
        if (type == RigidbodyType2D.Dynamic)
        {
            velocity += force * Time.deltaTime;
        }
    }
}

public class Collider2D : Behaviour
{
}

public class Collision2D
{
    public Collision2D(Collider2D collider) => this.collider = collider;

    public Collider2D collider { get; }
}

public class Camera : Behaviour
{
    public float orthographicSize = 5;
}

public class Sprite : Object
{
}

public class SpriteRenderer : Component
{
    public Sprite sprite;
}

public static class Mathf
{
    public static float Round(float f) => MathF.Round(f);

    public static float Sin(float f) => MathF.Sin(f);

    public static float SmoothStep(float from, float to, float t)
    {
        t = Math.Clamp(t, 0f, 1f);
        t = t * t * (3 - 2 * t);
        return from + (to - from) * t;
    }
}

public static class Random
{
    static readonly System.Random random = new System.Random();

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
}

public enum KeyCode
{
    Space,
    Escape
}

public static class Input
{
    // The host sets the frame's held keys and Horizontal axis before Engine.Frame.
    public static readonly HashSet<KeyCode> held = new();
    public static float horizontal;
    internal static HashSet<KeyCode> lastFrame = new();

    public static bool GetKey(KeyCode key) => held.Contains(key);

    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !lastFrame.Contains(key);

    public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && lastFrame.Contains(key);

    /// <summary>
    /// Gives the host's value with no smoothing, unlike Unity's keyboard axes, and 0 for an unknown
    /// axis name, where Unity throws.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : 0;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    public static event Action quitting;

    /// <summary>
    /// Only raises quitting and returns, unlike Unity, which also ends the player.
    /// </summary>
    public static void Quit() => quitting?.Invoke();
}

public static class SystemInfo
{
    public static string deviceUniqueIdentifier => Environment.MachineName;
}

public class WaitForSecondsRealtime
{
    readonly float until;

    /// <summary>
    /// Waits on Time.time, which only frames advance, unlike Unity, which waits in real time.
    /// </summary>
    public WaitForSecondsRealtime(float time) => until = Time.time + time;

    public bool keepWaiting => Time.time < until;
}

// The engine's side for the host: a new scene, and one frame at a time.
public static class Engine
{
    public const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public static readonly List<GameObject> objects = new();
    internal static readonly List<IEnumerator> coroutines = new();

    public static void NewScene()
    {
        objects.ToList().ForEach(Object.Destroy);
        coroutines.Clear();
    }

    // Awake once, Start once, then Update on the scripts of active objects; then moves Dynamic bodies.
    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        var scripts = objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        foreach (var (stage, method) in new[] { (0, "Awake"), (1, "Start"), (2, "Update") })
        {
            foreach (var script in scripts.Where(s => s.stage == stage))
            {
                if (script != null && script.gameObject.activeInHierarchy)
                {
                    script.GetType().GetMethod(method, Flags)?.Invoke(script, null);
                    script.stage = Math.Min(stage + 1, 2);
                }
            }
        }
        coroutines.RemoveAll(r => !(r.Current is WaitForSecondsRealtime wait && wait.keepWaiting) && !r.MoveNext());
        // Only moves Dynamic bodies by their velocity, with no gravity and no collisions, unlike
        // Unity, where Dynamic bodies fall and meet colliders.
        foreach (var body in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
        {
            if (body.bodyType == RigidbodyType2D.Dynamic)
            {
                body.transform.position += (Vector3)(body.velocity * deltaTime);
            }
        }
        Input.lastFrame = new HashSet<KeyCode>(Input.held);
    }
}
