// Stand-in for the Unity editor and player loop: the host side of the engine stand-in, for the
// example and the tests. Registers scene builders and prefabs, loads scenes, runs frames and feeds
// input; also the messaging, copying and destroying the engine types call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;

namespace UnityEngine;

public static class Host
{
    public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    public static bool Quit;
    public static List<string> Gui = new List<string>();
    internal static List<string> gui = new List<string>();
    internal static string clicked, nextScene;
    internal static bool loading;
    internal static List<GameObject> objects = new List<GameObject>(), doomed = new List<GameObject>();
    internal static List<Action> network = new List<Action>();
    static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
    static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

    public static IEnumerable<GameObject> Objects => objects;

    // Objects made by build are prefabs: assets outside any scene that get no messages.
    public static void AddAssets(Action build)
    {
        int first = objects.Count;
        loading = true;
        build();
        loading = false;
        foreach (var o in objects.Skip(first))
            o.asset = true;
        objects.RemoveRange(first, objects.Count - first);
    }

    // A fresh start: what a new run of the program has.
    public static void Reset()
    {
        objects.ToList().ForEach(Remove);
        doomed.Clear();
        nextScene = null;
        network.Clear();
        touching.Clear();
        PlayerPrefs.saved.Clear();
        Input.held.Clear();
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Random.random = new System.Random(0);
        Time.frameCount = 0;
        Quit = false;
        Advertisement.ready = true;
        PhotonNetwork.Reset();
    }

    public static void Load(string scene)
    {
        objects.ToList().ForEach(Remove);
        loading = true;
        Scenes[scene]();
        loading = false;
        Live().ForEach(Wake);
    }

    public static void Press(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }
    public static void Release(KeyCode key) { Input.held.Remove(key); Input.up.Add(key); }
    public static void Pointer(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
    public static void Click(string label) => clicked = label;
    public static void Focus(bool focus) => Broadcast("OnApplicationFocus", focus);
    internal static void Broadcast(string message, object value) => Live().ForEach(o => o.SendMessage(message, value, SendMessageOptions.DontRequireReceiver));

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Quit; i++)
            Frame();
    }

    static void Frame()
    {
        Time.frameCount++;
        var answers = network.ToList();
        network.Clear();
        answers.ForEach(a => a());
        var cam = Camera.main;
        if (Input.down.Contains(KeyCode.Mouse0) && cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit, float.PositiveInfinity))
            hit.collider.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
        var all = Behaviours();
        foreach (var b in all.Where(b => !b.started && Runs(b)))
        {
            b.started = true;
            Send(b, "Start", null);
        }
        // Only Start and Update run per frame here; Unity also calls FixedUpdate and LateUpdate,
        // which this loop never sends.
        foreach (var b in all.Where(b => b.started && Runs(b)))
            Send(b, "Update", null);
        Behaviours().ForEach(b => b.Tick());
        foreach (var c in Live().SelectMany(o => o.components))
        {
            if (c is NavMeshAgent agent && agent.enabled) agent.Move();
            // A body moves only by its velocity here, with no gravity and no collision response,
            // whereas Unity's Rigidbody falls under gravity by default and is stopped by
            // colliders.
            if (c is Rigidbody body && !body.isKinematic) body.transform.position += body.velocity * Time.deltaTime;
        }
        Triggers();
        gui = new List<string>();
        // OnGUI is sent once a frame here, while Unity calls it once for each GUI event, including
        // layout and repaint.
        Behaviours().Where(Runs).ToList().ForEach(b => Send(b, "OnGUI", null));
        Gui = gui;
        clicked = null;
        var gone = doomed.ToList();
        doomed.Clear();
        gone.ForEach(Remove);
        if (nextScene != null)
        {
            Load(nextScene);
            nextScene = null;
        }
        Input.down.Clear();
        Input.up.Clear();
    }

    static bool Runs(MonoBehaviour b) => b.enabled && b.gameObject.activeInHierarchy;

    // OnTriggerEnter reaches both objects when a trigger starts to overlap another collider.
    static void Triggers()
    {
        var boxes = Live().SelectMany(o => o.GetComponents<BoxCollider>()).ToList();
        var now = new HashSet<(BoxCollider, BoxCollider)>();
        for (int i = 0; i < boxes.Count; i++)
            for (int j = i + 1; j < boxes.Count; j++)
            {
                var pair = (boxes[i], boxes[j]);
                // Only BoxColliders and only OnTriggerEnter are handled, and no Rigidbody is
                // needed; Unity also sends OnTriggerStay and OnTriggerExit, and raises trigger
                // events only when one of the pair has a Rigidbody.
                if ((pair.Item1.isTrigger || pair.Item2.isTrigger) && pair.Item1.gameObject != pair.Item2.gameObject && pair.Item1.Overlaps(pair.Item2))
                {
                    now.Add(pair);
                    if (!touching.Contains(pair))
                    {
                        pair.Item1.SendMessage("OnTriggerEnter", pair.Item2, SendMessageOptions.DontRequireReceiver);
                        pair.Item2.SendMessage("OnTriggerEnter", pair.Item1, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        touching = now;
    }

    internal static List<GameObject> Live() => objects.Where(o => o.activeInHierarchy).ToList();
    static List<MonoBehaviour> Behaviours() => Live().SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
    internal static List<GameObject> Tree(GameObject o) => new[] { o }.Concat(o.transform.children.SelectMany(c => Tree(c.gameObject))).ToList();

    internal static void Wake(GameObject o)
    {
        foreach (var g in Tree(o).Where(g => g.activeInHierarchy))
            foreach (var b in g.GetComponents<MonoBehaviour>())
                Wake(b);
    }

    internal static void Wake(MonoBehaviour b)
    {
        if (!b.awoken)
        {
            b.awoken = true;
            // Unity follows Awake with OnEnable for an enabled behaviour; this stub sends only
            // Awake.
            Send(b, "Awake", null);
        }
    }

    internal static void Notify(GameObject o, string message)
    {
        foreach (var b in o.GetComponents<MonoBehaviour>().Where(b => b.enabled))
            Send(b, message, null);
    }

    static void Remove(GameObject o)
    {
        if (!objects.Contains(o))
            return;
        foreach (var g in Tree(o))
        {
            // Removed objects get OnDisable but not OnDestroy, which Unity would also send.
            if (g.activeInHierarchy)
                Notify(g, "OnDisable");
            objects.Remove(g);
        }
        o.transform.parent?.children.Remove(o.transform);
    }

    // Methods of that name, public or private, declared by the type or a base class.
    internal static MethodInfo[] Methods(Type type, string name)
    {
        if (!methods.TryGetValue((type, name), out var found))
        {
            var list = new List<MethodInfo>();
            for (var t = type; t != null; t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
            methods[(type, name)] = found = list.ToArray();
        }
        return found;
    }

    // A method that takes no parameter, or one that takes the value.
    internal static bool Send(MonoBehaviour b, string name, object value)
    {
        var m = Methods(b.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == 0
            || value != null && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
        if (m != null)
            Run(m, b, m.GetParameters().Length == 0 ? null : new[] { value });
        return m != null;
    }

    // An exception from a script is logged, and the frame goes on.
    internal static void Run(MethodInfo m, object target, object[] args)
    {
        try { m.Invoke(target, args); }
        catch (TargetInvocationException e) { LogException(e.InnerException); }
    }

    internal static void LogException(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());

    // A copy of the whole hierarchy; references into it point at the copies.
    internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake)
    {
        var map = new Dictionary<object, object>();
        foreach (var g in Tree(original))
        {
            map[g] = g.Clone();
            g.components.ForEach(c => map[c] = c.Clone());
        }
        foreach (var copy in map.Values)
            for (var t = copy.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, Remap(f.GetValue(copy), map));
        var root = (GameObject)map[original];
        root.name += "(Clone)";
        foreach (var g in Tree(root))
        {
            g.asset = false;
            objects.Add(g);
        }
        root.transform.position = position;
        root.transform.rotation = rotation;
        beforeAwake?.Invoke(root);
        if (root.activeInHierarchy)
            Wake(root);
        return root;
    }

    static object Remap(object value, Dictionary<object, object> map)
    {
        if (value is Material m)
            return m.Clone();
        if (value is Object o)
            return map.TryGetValue(o, out var copy) ? copy : o;
        if (value is Array a)
        {
            var n = (Array)a.Clone();
            for (int i = 0; i < n.Length; i++)
                n.SetValue(Remap(n.GetValue(i), map), i);
            return n;
        }
        if (value is IList list && value.GetType().IsGenericType)
        {
            var n = (IList)Activator.CreateInstance(value.GetType());
            foreach (var e in list)
                n.Add(Remap(e, map));
            return n;
        }
        return value;
    }
}
