// Stand-in for the Unity engine (namespace UnityEngine): a plain headless frame loop with only the
// members the game's scripts and the example call. No rendering and no physics solver; Host plays
// the part of the editor and the player loop. Not Unity's code: written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Imitates UnityEngine's value types, components and static services over a headless frame loop
/// that Host drives. Each GameObject registers itself with Host on construction and gets a
/// Transform as its first component. Physics, input, time and the GUI read or write Host's state
/// instead of an engine's.
/// </summary>
public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);
    public float this[int i]
    {
        // Any index other than 0 or 1 reads and writes z here, where Unity throws for an index
        // outside 0 to 2.
        get => i == 0 ? x : i == 1 ? y : z;
        set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
    }
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public void Normalize() { this = normalized; }
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    static Quaternion Axis(float degrees, float ax, float ay, float az)
    {
        double half = degrees * Math.PI / 360;
        float s = (float)Math.Sin(half);
        return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
    }

    // Unity's order: around z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);

    // With the world up: yaw from the heading, pitch from the height.
    public static Quaternion LookRotation(Vector3 forward)
    {
        var f = forward.normalized;
        return Euler(-(float)(Math.Asin(f.y) * 180 / Math.PI), (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI), 0);
    }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public Vector3 eulerAngles
    {
        get
        {
            float Deg(double radians) => (float)((radians * 180 / Math.PI % 360 + 360) % 360);
            return new Vector3(Deg(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
                Deg(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
                Deg(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
        }
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = 2 * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
    public static float Sign(float f) => f >= 0 ? 1 : -1;
}

public static class Random
{
    /// <summary>
    /// Seeded with 0, so every run draws the same sequence, whereas Unity seeds its generator
    /// afresh each run.
    /// </summary>
    internal static System.Random random = new System.Random(0);
    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + (float)(random.Next(int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
}

public static class Time
{
    /// <summary>
    /// Fixed at 0.02 s, so Time.time counts 50 frames per second; in Unity deltaTime is the
    /// measured length of the last frame.
    /// </summary>
    public static float deltaTime => 0.02f;
    public static int frameCount { get; internal set; }
    internal static float time => frameCount * deltaTime;
}

public enum KeyCode { Alpha1, Alpha2, Alpha3, Alpha4, LeftShift, RightShift, Mouse0, Mouse1 }

public static class Input
{
    internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
    public static Vector3 mousePosition { get; internal set; } = new Vector3(Screen.width / 2, Screen.height / 2, 0);
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public enum SystemLanguage { English }

public static class Application
{
    public static SystemLanguage systemLanguage => SystemLanguage.English;
    public static void Quit() { Host.Quit = true; Console.WriteLine("Application.Quit"); }
}

public static class PlayerPrefs
{
    /// <summary>
    /// Kept in memory only; Unity's PlayerPrefs are written to disk and survive between runs.
    /// </summary>
    internal static Dictionary<string, object> saved = new Dictionary<string, object>();
    public static int GetInt(string key, int defaultValue) => saved.TryGetValue(key, out var v) ? (int)v : defaultValue;
    public static string GetString(string key, string defaultValue) => saved.TryGetValue(key, out var v) ? (string)v : defaultValue;
    public static void SetString(string key, string value) => saved[key] = value;
}

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible = true;
}

public static class Screen
{
    public static int width => 800;
    public static int height => 600;
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
public enum ForceMode { Impulse }
public class SerializeField : Attribute { }
public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

public class Object
{
    public string name;

    internal Object Clone() => (Object)MemberwiseClone();

    /// <summary>
    /// Only a GameObject can be copied here, and any other Object fails the cast; Unity also
    /// accepts a component, clones its object and returns the copied component. Destroy below casts
    /// the same way, where Unity can also destroy a single component.
    /// </summary>
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Copy((GameObject)original, position, rotation, null);

    // Unity removes the object at the end of the frame.
    public static void Destroy(Object obj) => Host.doomed.Add((GameObject)obj);
}

public class GameObject : Object
{
    public string tag = "Untagged";
    bool active = true;
    internal bool asset;
    internal List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Host.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        bool was = activeInHierarchy;
        if (was && !value)
            Host.Tree(this).ForEach(o => Host.Notify(o, "OnDisable"));
        active = value;
        if (!was && activeInHierarchy && !Host.loading)
            Host.Wake(this);
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        if (c is MonoBehaviour b && !Host.loading && activeInHierarchy)
            Host.Wake(b);
        return c;
    }

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        bool found = false;
        foreach (var b in GetComponents<MonoBehaviour>())
            found |= Host.Send(b, methodName, value);
        if (!found && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    public static GameObject Find(string name) => Host.Live().FirstOrDefault(o => o.name == name);
    public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Live().Where(o => o.tag == tag).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    List<(IEnumerator routine, float at)> routines = new List<(IEnumerator, float)>();
    List<(string method, float at)> invokes = new List<(string, float)>();

    public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Host.Methods(GetType(), methodName)[0].Invoke(this, null));

    // Runs to the first yield now; null resumes next frame, WaitForSeconds after its time.
    public void StartCoroutine(IEnumerator routine)
    {
        try
        {
            if (routine.MoveNext())
                routines.Add((routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
        }
        catch (Exception e) { Host.LogException(e); }
    }

    public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time));

    internal void Tick()
    {
        foreach (var r in routines.Where(r => r.at < Time.time).ToList())
        {
            routines.Remove(r);
            StartCoroutine(r.routine);
        }
        foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
        {
            invokes.Remove(i);
            Host.Send(this, i.method, null);
        }
    }
}

public class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class Transform : Component
{
    Vector3 localPosition;
    Quaternion localRotation = Quaternion.identity;
    Transform parentTransform;
    internal List<Transform> children = new List<Transform>();

    // Setting the parent keeps the world pose.
    public Transform parent
    {
        get => parentTransform;
        set
        {
            var p = position;
            var r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = p;
            rotation = r;
        }
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    public Vector3 InverseTransformVector(Vector3 vector) => Quaternion.Inverse(rotation) * vector;
}

public struct Ray
{
    Vector3 dir;
    public Vector3 origin;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
    public Vector3 direction { get => dir; set => dir = value.normalized; }
}

public struct RaycastHit
{
    public Vector3 point, normal;
    public float distance;
    public Collider collider;
}

public class Collider : Component
{
    public bool isTrigger;
}

// Axis-aligned: the object's rotation is not applied.
public class BoxCollider : Collider
{
    public Vector3 center, size = new Vector3(1, 1, 1);
    internal Vector3 min => transform.position + center - size * 0.5f;
    internal Vector3 max => transform.position + center + size * 0.5f;
    internal bool Overlaps(BoxCollider o) => Enumerable.Range(0, 3).All(i => min[i] <= o.max[i] && o.min[i] <= max[i]);
}

public static class Physics
{
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity);

    // The nearest box the ray enters; a box the ray starts inside is not hit.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit { distance = maxDistance };
        foreach (var box in Host.Live().SelectMany(o => o.GetComponents<BoxCollider>()))
        {
            Vector3 o = ray.origin, d = ray.direction, lo = box.min, hi = box.max;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) far = -1;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = i; }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near < 0 || near > far || near > hitInfo.distance)
                continue;
            var normal = Vector3.zero;
            normal[axis] = -Math.Sign(d[axis]);
            hitInfo = new RaycastHit { point = o + d * near, normal = normal, distance = near, collider = box };
        }
        return hitInfo.collider != null;
    }
}

public class Rigidbody : Component
{
    public bool isKinematic;
    public Vector3 velocity;
    /// <summary>
    /// Adds the force straight to velocity and ignores position, mode and mass; Unity's impulse
    /// divides by mass and adds spin from the offset of the position.
    /// </summary>
    public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => velocity += force;
}

public class Rigidbody2D : Component
{
    public bool isKinematic;
}

public class Camera : Behaviour
{
    public static Camera main => Host.Live().Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

    // Perspective with a 60 degree vertical field of view.
    public Ray ScreenPointToRay(Vector3 pos)
    {
        float t = (float)Math.Tan(Math.PI / 6);
        var d = new Vector3((pos.x / Screen.width * 2 - 1) * t * Screen.width / Screen.height, (pos.y / Screen.height * 2 - 1) * t, 1);
        return new Ray(transform.position, transform.rotation * d);
    }
}

public class Material : Object
{
    public Color color = new Color(1, 1, 1);
}

public class Renderer : Component
{
    public Material material;
}

public class TextMesh : Component
{
    public string text;
}

public class Canvas : Behaviour { }

public class AudioClip : Object { }

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool isPlaying;
    /// <summary>
    /// isPlaying stays true once set here; Unity clears it when the clip ends.
    /// </summary>
    public void Play() => isPlaying = true;
}

public class Animator : Behaviour
{
    Dictionary<string, float> values;
    /// <summary>
    /// Any name is accepted and integers share the float table, so GetInteger truncates whatever
    /// float is stored; Unity warns on a parameter name the controller lacks.
    /// </summary>
    public void SetFloat(string name, float value) => (values ??= new Dictionary<string, float>())[name] = value;
    public float GetFloat(string name) => values != null && values.TryGetValue(name, out var v) ? v : 0;
    public void SetInteger(string name, int value) => SetFloat(name, value);
    public int GetInteger(string name) => (int)GetFloat(name);
}

// Moves its object straight to the destination at its speed.
public class NavMeshAgent : Behaviour
{
    public float speed;
    Vector3? destination;
    public void SetDestination(Vector3 target) => destination = target;

    internal void Move()
    {
        if (destination is Vector3 target)
        {
            var d = target - transform.position;
            float step = speed * Time.deltaTime;
            transform.position = d.magnitude <= step ? target : transform.position + d.normalized * step;
        }
    }
}

public static class GUILayout
{
    public static void Label(string text) => Host.gui.Add(text);

    public static bool Button(string text)
    {
        Host.gui.Add("[" + text + "]");
        return text == Host.clicked;
    }
}
