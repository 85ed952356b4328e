// The example: plays Unity's part (see Scenes.cs), loads "menu" and runs the commands typed on
// standard input, one a line (README.md lists them).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Invariant culture makes float.Parse read "1.5" the same on every machine locale and keeps
// printed numbers stable; setting the default as well covers threads started later.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
// Registration has to come before the first Load, because Host.Load looks the scene up in
// Host.Scenes, and it also builds the prefabs that the "online" builder reads.
Scenes.Register();
Host.Load("menu");
string line;
// The loop ends at the end of input or once Host.Quit is set; Host.Frames also stops partway
// through when Quit turns true.
while (!Host.Quit && (line = Console.ReadLine()) != null)
{
    // RemoveEmptyEntries means repeated spaces never produce empty arguments, so a blank line
    // gives zero words and is skipped without being echoed.
    var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (a.Length == 0)
        continue;
    Console.WriteLine("> " + line);
    // Rest rejoins the words from index from with single spaces, so "text Name  a   b" sets the
    // text to "a b".
    string Rest(int from) => string.Join(" ", a.Skip(from));
    // At reads three consecutive words as x, y, z; for example "move Cube 1 2 3" gives (1, 2, 3).
    Vector3 At(int from) => new Vector3(float.Parse(a[from]), float.Parse(a[from + 1]), float.Parse(a[from + 2]));
    // A missing argument, a word that does not parse, an unknown key or an unknown object all
    // throw, and are reported here while the loop goes on.
    try
    {
        switch (a[0])
        {
            case "scene": Host.Load(a[1]); break;
            case "frames": Host.Frames(int.Parse(a[1])); break;
            case "press": Host.Press(Enum.Parse<KeyCode>(a[1])); break;
            case "release": Host.Release(Enum.Parse<KeyCode>(a[1])); break;
            case "pointer": Host.Pointer(float.Parse(a[1]), float.Parse(a[2])); break;
            // With no fourth word the message goes out with a null value; otherwise everything
            // after the method name is joined and typed by Value.
            case "send": Find(a[1]).SendMessage(a[2], a.Length > 3 ? Value(Rest(3)) : null); break;
            case "text": Find(a[1]).GetComponent<Text>().text = Rest(2); break;
            case "focus": Host.Focus(bool.Parse(a[1])); break;
            case "move": Find(a[1]).transform.position = At(2); break;
            case "look": Find(a[1]).transform.LookAt(At(2)); break;
            // Join makes a new player, who becomes master client if nobody holds that role yet,
            // and the "Player" prefab is then created as that player's object.
            case "join": RoomServer.Instantiate(RoomServer.Join(a[1]), "Player", At(2), Quaternion.identity); break;
            case "rpc": Rpc(Find(a[1]).GetComponent<PhotonView>(), a[2], a.Skip(3).ToArray()); break;
            case "spawn": PhotonNetwork.InstantiateSceneObject(a[1], At(2), Quaternion.identity, 0, null); break;
            case "click": Host.Click(Rest(1)); break;
            case "show": Show(); break;
            case "inspect": Inspect(Find(Rest(1))); break;
            // Returning from the top-level statements ends the program without running any further
            // frames.
            case "quit": return;
            default: Console.WriteLine("unknown command: " + a[0]); break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("command failed: " + e.Message);
    }
}

// An object's name (an active one first) or a networked object's view ID.
static GameObject Find(string name)
{
    // A name that parses as an int is always treated as a view ID, so an object actually named "3"
    // cannot be found by name; otherwise GameObject.Find is tried first and then any object in
    // Host.Objects with that name.
    var found = int.TryParse(name, out int id)
        ? Host.Objects.FirstOrDefault(o => o.GetComponent<PhotonView>()?.viewID == id)
        : GameObject.Find(name) ?? Host.Objects.FirstOrDefault(o => o.name == name);
    return found ?? throw new ArgumentException("no object " + name);
}

// Tried in the order int, float, bool, then string: "3" gives int 3, "3.5" gives float 3.5, "true"
// gives a bool, and "hi" stays a string.
static object Value(string text) =>
    int.TryParse(text, out int i) ? i : float.TryParse(text, out float f) ? f : bool.TryParse(text, out bool b) ? b : text;

// The arguments are read by the [PunRPC] method's parameter types; a Vector3 as x,y,z.
static void Rpc(PhotonView view, string method, string[] args)
{
    // First throws when no component has a [PunRPC] method of that name, and the main loop reports
    // it; with several matches, the earliest component's method wins.
    var m = view.gameObject.GetComponents<MonoBehaviour>()
        .SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        .First(m => m.Name == method && m.IsDefined(typeof(PunRPC)));
    // Parameter i takes argument i, so fewer words than parameters throws and extra words are
    // ignored; for a Hit(Vector3, int) method, "1,2,3 5" gives (1,2,3) and 5.
    var values = m.GetParameters().Select((p, i) => p.ParameterType == typeof(Vector3)
        ? new Vector3(float.Parse(args[i].Split(',')[0]), float.Parse(args[i].Split(',')[1]), float.Parse(args[i].Split(',')[2]))
        : Convert.ChangeType(args[i], p.ParameterType)).ToArray();
    view.RPC(method, PhotonTargets.All, values);
}

static void Show()
{
    // Only objects active in the hierarchy are listed; a Text must also be enabled, whereas a
    // TextMesh is printed whether or not it is enabled.
    foreach (var o in Host.Objects.Where(o => o.activeInHierarchy))
    {
        foreach (var t in o.GetComponents<Text>().Where(t => t.enabled))
            Console.WriteLine(o.name + ": " + t.text);
        foreach (var t in o.GetComponents<TextMesh>())
            Console.WriteLine(o.name + ": " + t.text);
    }
    // Host.Gui holds the labels drawn by the most recent frame's OnGUI, so it stays empty until
    // frames have run.
    Console.WriteLine("GUI: " + string.Join(" ", Host.Gui));
    Console.WriteLine("Room: " + string.Join(" ", RoomServer.Objects.Select(o => PhotonView.Get(o).viewID)));
}

static void Inspect(GameObject o)
{
    Console.WriteLine($"{o.name} active={o.activeInHierarchy} tag={o.tag} position={o.transform.position}");
    // DeclaredOnly keeps inherited fields out, so each line shows only the fields the component's
    // own class declares.
    foreach (var c in o.GetComponents<Component>())
        Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", c.GetType()
            .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
            .Select(f => f.Name + "=" + Format(f.GetValue(c)))));
}

// A component prints as its GameObject's name, and a string is matched before IEnumerable so it is
// not printed as a list of characters; lists recurse, so { a, b } prints as "[a b]".
static string Format(object value) => value switch
{
    null => "null",
    Component c => c.gameObject.name,
    UnityEngine.Object o => o.name,
    string s => s,
    IEnumerable list => "[" + string.Join(" ", list.Cast<object>().Select(Format)) + "]",
    _ => value.ToString()
};
