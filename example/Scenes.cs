// The host's part: the "menu" and "online" scenes and the prefabs, built in code as Unity's scene
// files and prefab assets would hold them. Missing art is left out: no meshes, no textures.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Prefabs by name: filled by Prefabs and read by Online for decal, hitSmoke and Physics Box,
    /// so Register must run before "online" is loaded or the lookups throw.
    /// </summary>
    static Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
    /// <summary>
    /// Five drop prefabs in the order set by Prefabs; Online hands this same array instance to
    /// AddAmmo.dropObj.
    /// </summary>
    static GameObject[] drops = new GameObject[5];

    public static void Register()
    {
        // The builders themselves are stored, so each Host.Load runs them again and makes a fresh
        // set of objects.
        Host.Scenes["menu"] = Menu;
        Host.Scenes["online"] = Online;
        // AddAssets runs Prefabs with loading set, then marks every object it made as an asset and
        // removes it from the scene list, so prefabs receive no messages and reach scenes only as
        // copies.
        Host.AddAssets(Prefabs);
    }

    static GameObject Obj(string name, GameObject parent = null, Vector3 position = default)
    {
        var o = new GameObject(name);
        o.transform.parent = parent?.transform;
        // The offset is added to the parent's position, ignoring rotation; with the player at the
        // origin, pName ends up at (0, 2.3, 0), and with no parent the offset becomes the world
        // position.
        o.transform.position = (parent == null ? Vector3.zero : parent.transform.position) + position;
        return o;
    }

    static GameObject Inactive(string name, GameObject parent, Vector3 position = default)
    {
        var o = Obj(name, parent, position);
        // Host.Load wakes only objects active in the hierarchy, so an object deactivated here gets
        // no Awake when the scene loads.
        o.SetActive(false);
        return o;
    }

    /// <summary>
    /// The Text object is created at the root, with no parent and no canvas.
    /// </summary>
    static Text UiText(string name) => Obj(name).AddComponent<Text>();

    static BoxCollider Box(GameObject o, Vector3 center, Vector3 size, bool trigger = false)
    {
        var box = o.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static void Menu()
    {
        var menu = Obj("Menu").AddComponent<MenuController>();
        menu.txtName = UiText("Name");
        menu.recordDAY = UiText("Record");
        // The menu scene's Ads component has isLobby set; the online scene's Ads component does
        // not.
        Obj("Ads").AddComponent<Ads>().isLobby = true;
    }

    static void Online()
    {
        var gc = Obj("GameController").AddComponent<GameController>();
        gc.isPC = true;
        gc.canvasLive = Obj("Live").AddComponent<Canvas>();
        gc.canvasDeath = Obj("Death").AddComponent<Canvas>();
        gc.canvasPause = Obj("Pause");
        // The pause canvas starts hidden, while the Live and Death canvases are left active.
        gc.canvasPause.SetActive(false);
        gc.panelWait = Obj("Wait");
        // Eight name slots and eight kill slots, indices 0 to 7, made in matching order.
        gc.p_namses = Enumerable.Range(0, 8).Select(i => UiText("Name " + i)).ToArray();
        gc.p_kills = Enumerable.Range(0, 8).Select(i => UiText("Kills " + i)).ToArray();
        // The order is pistol, gun, auto.
        gc.weaponAmmo = new[] { UiText("Ammo pistol"), UiText("Ammo gun"), UiText("Ammo auto") };
        gc.damageImage = Obj("Damage").AddComponent<Image>();
        gc.damageImage.enabled = false;
        gc.panelInfo = UiText("Info");
        gc.playerHealth = UiText("Health");
        gc.playerScore = UiText("Score");
        gc.decal = assets["decal"];
        gc.hitSmoke = assets["hitSmoke"];
        gc.pview = new List<PhotonView>();
        gc.ads = Obj("Ads").AddComponent<Ads>();
        // NetworkController's Start reads GameController.Instance, so this scene needs the
        // GameController built above.
        Obj("NetworkController").AddComponent<NetworkController>();
        foreach (var x in new[] { -5, 0, 5 })
            Obj("Respawn", null, new Vector3(x, 0, -5)).tag = "Respawn";
        for (int i = 0; i < 4; i++)
            Obj("ammoPack (" + i + ")", null, new Vector3(i % 2 == 0 ? 60 : -60, 0, i < 2 ? 60 : -60));
        var addAmmo = Obj("AddAmmo").AddComponent<AddAmmo>();
        addAmmo.points = new Transform[4];
        addAmmo.dropObj = drops;
        var ground = Obj("Ground", null, new Vector3(0, -0.5f, 0));
        // The object sits at y = -0.5 with a box 1 high, so the box spans y -1 to 0 and its top is
        // at ground level, 200 by 200.
        Box(ground, Vector3.zero, new Vector3(200, 1, 200));
        var onGround = ground.AddComponent<InstantiateCube>();
        // The ground's InstantiateCube has InstantiateType 1, while the spawner's keeps the
        // default value.
        onGround.InstantiateType = 1;
        onGround.Prefab = assets["Physics Box"];
        // The wall's box spans y -1 to 3 and z -20 to 20 at x = 20.
        Box(Obj("Wall", null, new Vector3(20, 1, 0)), Vector3.zero, new Vector3(1, 4, 40));
        var spawner = Obj("CubeSpawner", null, new Vector3(-10, 0.5f, 5));
        // Centred at y = 0.5 with size 1, the spawner's box rests on top of the ground.
        Box(spawner, Vector3.zero, new Vector3(1, 1, 1));
        spawner.AddComponent<InstantiateCube>().Prefab = assets["Physics Box"];
        var coin = Obj("Coin", null, new Vector3(-10, 1, -5));
        Box(coin, Vector3.zero, new Vector3(1, 1, 1));
        coin.AddComponent<GetCoins>();
        var sign = Obj("Sign", null, new Vector3(10, 1, -5));
        Box(sign, Vector3.zero, new Vector3(1, 1, 1));
        sign.AddComponent<OnClickDisableObj>();
        Obj("DemoGui").AddComponent<DemoBoxesGui>();
        Obj("Demo2D").AddComponent<Demo2DJumpAndRun>();
    }

    static void Prefabs()
    {
        foreach (var name in new[] { "blood", "decal", "hitSmoke" })
            assets[name] = Obj(name);
        // types and names are parallel to drops: index i gets names[i] and types[i], so drops[2]
        // is "Pistol ammo" with AMMO_PISTOL.
        var types = new[] { DropObject.ObjType.HP_PACK_30, DropObject.ObjType.HP_PACK_100, DropObject.ObjType.AMMO_PISTOL, DropObject.ObjType.AMMO_SHOTGUN, DropObject.ObjType.AMMO_AUTO };
        var names = new[] { "HP 30", "HP 100", "Pistol ammo", "Gun ammo", "Auto ammo" };
        for (int i = 0; i < 5; i++)
        {
            var drop = drops[i] = Obj(names[i]);
            drop.AddComponent<DropObject>().objType = types[i];
            // The trigger box is centred 0.5 up, so its bottom sits at the object's origin; a
            // trigger is what lets Host.Triggers send OnTriggerEnter when it overlaps a player's
            // box.
            Box(drop, new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1), true);
        }

        var p = Obj("Player");
        // RoomServer.Instantiate sets owner and viewID on the copy's PhotonView, so every network
        // prefab needs one.
        p.AddComponent<PhotonView>();
        p.AddComponent<PhotonTransformView>();
        var player = p.AddComponent<Player>();
        var pc = player.pcontroller = p.AddComponent<PhotonPController>();
        // A 1 by 2 by 1 box centred at y = 1, running from the feet up to y = 2.
        Box(p, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        var model = Obj("charactergg", p);
        model.AddComponent<Animator>();
        Inactive("hands", model);
        Inactive("MH", model);
        var label = Obj("pName", p, new Vector3(0, 2.3f, 0));
        player.textName = label.AddComponent<TextMesh>();
        label.AddComponent<AlignToCamera>();
        var nameCanvas = Obj("nameCanvas", p, new Vector3(0, 2.5f, 0));
        nameCanvas.AddComponent<Canvas>();
        player.canvasName = Obj("canvasName", nameCanvas).AddComponent<Text>();
        // The camera starts inactive, so the InputToEvent on it gets no Update until it is
        // activated.
        var cam = Inactive("camera", p, new Vector3(0, 1.6f, 0));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<InputToEvent>();
        // Weapon children are made in the order axe, gun, pistol, auto.
        pc.weapons = new[] { "axe", "gun", "pistol", "auto" }.Select(n => Obj(n, p)).ToArray();
        pc.FIRES = new[] { Inactive("fire 0", p), Inactive("fire 1", p) };
        // Six AudioSources share one object and are told apart only by the field that holds each.
        pc.shot_axe = p.AddComponent<AudioSource>();
        pc.shot = p.AddComponent<AudioSource>();
        pc.shot_pist = p.AddComponent<AudioSource>();
        pc.shot_auto = p.AddComponent<AudioSource>();
        pc.sndDAMAGE = p.AddComponent<AudioSource>();
        pc.sndITEMS = p.AddComponent<AudioSource>();
        pc.blood = assets["blood"];
        // The cache key must match the name passed to PhotonNetwork.Instantiate and to the join
        // command, both "Player".
        PhotonNetwork.PrefabCache["Player"] = p;

        // The doll is a separate object, not a child of the zombie, and each of its parts carries
        // a Rigidbody.
        var doll = Obj("zombie doll");
        var z = Obj("zombie");
        z.AddComponent<PhotonView>();
        var zombie = z.AddComponent<PhotonZombie>();
        z.AddComponent<Animator>();
        z.AddComponent<NavMeshAgent>();
        z.AddComponent<AudioSource>();
        Box(z, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        foreach (var part in new[] { "body", "head" })
        {
            // On the zombie, body sits 1 up and head 1.8 up; the doll's parts stay at the doll's
            // origin.
            Obj(part, z, new Vector3(0, part == "body" ? 1 : 1.8f, 0));
            Obj(part, doll).AddComponent<Rigidbody>();
        }
        zombie.snd = new[] { new AudioClip { name = "groan 1" }, new AudioClip { name = "groan 2" } };
        zombie.doll = doll;
        PhotonNetwork.PrefabCache["zombie"] = z;

        // Physics Box goes into assets for the InstantiateCube spawners and into PrefabCache for
        // the spawn command.
        var box = assets["Physics Box"] = Obj("Physics Box");
        box.AddComponent<PhotonView>();
        Box(box, Vector3.zero, new Vector3(1, 1, 1));
        box.AddComponent<Rigidbody>();
        // Host.Copy clones Material values, so each copy of the box gets its own material.
        box.AddComponent<Renderer>().material = new Material { name = "box" };
        box.AddComponent<OnAwakePhysicsSettings>();
        box.AddComponent<MaterialPerOwner>();
        box.AddComponent<ClickAndDrag>();
        box.AddComponent<OnClickRequestOwnership>();
        box.AddComponent<OnClickRightDestroy>();
        PhotonNetwork.PrefabCache["Physics Box"] = box;
    }
}
