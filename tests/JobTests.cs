/*
 * Drives the example's scenes through the headless Host and checks game state. Start resets Host,
 * sends console output to a fresh StringWriter and loads a scene. Each test then steps frames with
 * Host.Frames, fakes input with Host.Press, Release, Pointer, Click and Focus, and asserts on
 * objects, UI text and counts of logged text. With Time.deltaTime fixed at 0.02 s, 50 frames make
 * one second. Host, Console.Out and the stubs' statics are shared, so the assembly turns off
 * parallel test runs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a freshly loaded scene of the example.
public class JobTests
{
    /// <summary>
    /// Runs once, before any test of this class, so the scene names that Start loads are
    /// registered.
    /// </summary>
    static JobTests() => Scenes.Register();
    StringWriter log;

    /// <summary>
    /// Host is reset before the console is redirected, so the loading output lands in the new
    /// writer. Each call makes a new writer, so Logged counts only what happened since the latest
    /// Start.
    /// </summary>
    void Start(string scene)
    {
        Host.Reset();
        System.Console.SetOut(log = new StringWriter());
        Host.Load(scene);
    }

    /// <summary>
    /// The name is stored after loading but before any frame runs. Five frames cover the join,
    /// which JoiningShowsWaitPanelThenPlacesPlayerAtRespawn sees finished by then.
    /// </summary>
    PhotonPController Online(string name = "Ann")
    {
        Start("online");
        PlayerPrefs.SetString("playerName", name);
        Host.Frames(5);
        return PhotonPController.Instance;
    }

    /// <summary>
    /// Counts non-overlapping occurrences: a log holding "Ad shown: video" and "Ad shown" splits on
    /// "Ad shown" into 3 pieces, which gives 2.
    /// </summary>
    int Logged(string text) => log.ToString().Split(text).Length - 1;
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    static void Aim(float x, float y, float z) => Camera.main.transform.LookAt(new Vector3(x, y, z));
    static GameObject Join(string prefab, Vector3 at) => RoomServer.Instantiate(RoomServer.Join("Bob"), prefab, at, Quaternion.identity);
    /// <summary>
    /// Reads all of Host's objects. Shown needs this because its callers expect deactivated panels
    /// such as Wait to still be found.
    /// </summary>
    static GameObject[] All(string name) => Host.Objects.Where(o => o.name == name).ToArray();
    /// <summary>
    /// One digit per object in list order: "0010" means only the third of four is active.
    /// </summary>
    static string Shown(GameObject[] objects) => string.Concat(objects.Select(o => o.activeSelf ? 1 : 0));
    static Animator Anim(Component c) => c.transform.FindChild("charactergg").GetComponent<Animator>();

    /// <summary>
    /// Holds the button for one frame and releases it for the next, so one frame sees the press and
    /// the following frame sees the release.
    /// </summary>
    static void Press(KeyCode button)
    {
        Host.Press(button);
        Host.Frames(1);
        Host.Release(button);
        Host.Frames(1);
    }

    [Fact]
    public void MenuShowsSavedNameAndDaysThenLoadsOnlineWithTypedName()
    {
        Start("menu");
        Host.Frames(1);
        // Before anything is saved, the name field shows "null" and the day record shows "0".
        Assert.Equal(("null", "0"), (Text("Name"), Text("Record")));
        GameObject.Find("Name").GetComponent<Text>().text = "Ann";
        GameObject.Find("Menu").SendMessage("UpdateName");
        GameObject.Find("Menu").SendMessage("LoadGameScene");
        Host.Frames(1);
        Assert.Equal("Ann", PlayerPrefs.GetString("playerName", ""));
        Assert.NotNull(GameController.Instance);
    }

    [Fact] // also: no ad when not ready
    public void LobbyAdShowsAfterOneSecondWhenReady()
    {
        Start("menu");
        // At 0.02 s a frame, 49 frames reach 0.98 s, still short of the one-second delay; two more
        // frames reach 1.02 s.
        Host.Frames(49);
        Assert.Equal(0, Logged("Ad shown"));
        Host.Frames(2);
        Assert.Equal(1, Logged("Ad shown: video"));
        Start("menu");
        // Set after loading but before the first frame, so the delayed ad check already sees it as
        // not ready.
        Advertisement.ready = false;
        Host.Frames(60);
        Assert.Equal(0, Logged("Ad shown"));
    }

    [Fact]
    public void JoiningShowsWaitPanelThenPlacesPlayerAtRespawn()
    {
        Start("online");
        Host.Frames(1);
        Assert.Equal("1", Shown(All("Wait")));
        Host.Frames(4);
        Assert.Equal("0", Shown(All("Wait")));
        // The respawn point puts the local player at z = -5, the spot that later tests aim from.
        Assert.Equal(-5, PhotonPController.Instance.transform.position.z);
        Assert.Equal(0, Logged("Error"));
    }

    [Fact] // and the generated name
    public void LocalAndRemotePlayersAreSetUp()
    {
        var pc = Online();
        var label = pc.GetComponent<Player>().canvasName;
        Assert.Equal(("Player", "Ann", "Ann", "Ann", false), (pc.tag, PhotonNetwork.player.name, Text("Info"), label.text, label.enabled));
        Assert.Equal(("HEALTH : 100", "KILLS : 0", "7/9992"), (Text("Health"), Text("Score"), Text("Ammo gun")));
        Assert.True(pc.transform.FindChild("charactergg").FindChild("hands").gameObject.activeSelf);
        Assert.Same(pc.transform.FindChild("camera"), Camera.main.transform);
        var bob = Join("Player", new Vector3(0, 0, 10));
        Assert.Equal(("Bot", "Bob"), (bob.tag, bob.transform.FindChild("pName").GetComponent<TextMesh>().text));
        Assert.True(bob.transform.FindChild("charactergg").FindChild("MH").gameObject.activeSelf);
        Assert.Contains(PhotonView.Get(bob), GameController.Instance.pview);
        // With an empty name a generated one is used. The stub's system language is always
        // English, so the suffix is "_English".
        Online("");
        Assert.Matches("^USER[0-9]+_English$", PhotonNetwork.player.name);
    }

    [Fact]
    public void OnlyTheChosenWeaponIsShown()
    {
        var pc = Online();
        // At the start the third of the four weapons is shown. SetWeaponId(4) shows the fourth, so
        // ids here count from 1.
        Assert.Equal("0010", Shown(pc.weapons));
        Host.Press(KeyCode.Alpha1);
        Host.Frames(1);
        Assert.Equal("1000", Shown(pc.weapons));
        GameController.Instance.SetWeaponId(4);
        Assert.Equal("0001", Shown(pc.weapons));
    }

    [Fact]
    public void ShootingSpendsAmmoAtTheWeaponsRate()
    {
        var pc = Online();
        Aim(20, 1, -5);
        GameController.Instance.SetPlayerShoot(true);
        Host.Frames(1);
        Assert.Equal(("8/9990", true, true, 3), (Text("Ammo pistol"), pc.FIRES[1].activeSelf, pc.shot_pist.isPlaying, Anim(pc).GetInteger("Attack")));
        // After 14 frames in all, the pistol count read directly is 9997.
        Host.Frames(13);
        Assert.Equal(9997, pc.AMMO_PISTOL);
        // With no pistol ammo left, holding fire spends nothing more and the count stays at 0.
        pc.AMMO_PISTOL = 0;
        Host.Frames(20);
        Assert.Equal(0, pc.AMMO_PISTOL);
        pc.SetWeaponId(2);
        Host.Frames(1);
        GameController.Instance.SetPlayerShoot(false);
        Host.Frames(20);
        Assert.Equal((9998, 2 + 5), (pc.AMMO_GUN, All("decal(Clone)").Length));
    }

    [Fact] // also: a kill scores only at 0, effects within 100 units
    public void HitsDamageBotsScoreKillsAndMarkWalls()
    {
        var pc = Online();
        var bob = Join("Player", new Vector3(0, 0, 10)).GetComponent<PhotonPController>();
        Aim(0, 1, 10);
        Press(KeyCode.Mouse0);
        // One pistol hit takes Bob from full health 1 to 0.85 and leaves one blood effect.
        Assert.Equal((0.85f, 1), (bob.health, All("blood(Clone)").Length));
        // 300 frames are 6 s of a wounded but living Bob, and no kill is scored.
        Host.Frames(300);
        Assert.Equal("KILLS : 0", Text("Score"));
        // With 0.1 left, the 0.15 hit would give -0.05, but health ends at exactly 0 and the kill
        // counts once.
        bob.health = 0.1f;
        Press(KeyCode.Mouse0);
        Host.Frames(250);
        Assert.Equal((0f, "KILLS : 1"), (bob.health, Text("Score")));
        Aim(20, 1, -5);
        Press(KeyCode.Mouse0);
        // A point 150 units away lies beyond the 100-unit reach, so this shot adds no smoke or
        // decal. Only the wall shot before it counts.
        Aim(0, 0, -150);
        Press(KeyCode.Mouse0);
        Assert.Equal((1, 1), (All("hitSmoke(Clone)").Length, All("decal(Clone)").Length));
    }

    [Fact]
    public void RemoteShotPlaysOnThatCopy()
    {
        Online();
        var bob = Join("Player", new Vector3(0, 0, 10)).GetComponent<PhotonPController>();
        Host.Frames(1);
        // The RPC names weapon 2 and Bob's own view, so Bob's copy shows the second weapon and
        // sets Attack to 2.
        PhotonView.Get(bob.gameObject).RPC("Shoot", PhotonTargets.All, 2, PhotonView.Get(bob.gameObject).viewID);
        Assert.Equal((true, true, "0100", 2), (bob.shot.isPlaying, bob.FIRES[1].activeSelf, Shown(bob.weapons), Anim(bob).GetInteger("Attack")));
    }

    [Fact] // also: the health text truncates, god mode after respawn
    public void DamageFadesAndDeathRespawnsUnhurtable()
    {
        var pc = Online();
        // 0.003 of damage leaves health at 0.997, which the HUD shows as 99 rather than 99.7.
        pc.Damage(0.003f, 0);
        Host.Frames(3);
        Assert.Equal(("HEALTH : 99", true), (Text("Health"), GameController.Instance.damageImage.enabled));
        // About one second (53 frames from the hit) is enough for the damage overlay to switch
        // off.
        Host.Frames(50);
        Assert.False(GameController.Instance.damageImage.enabled);
        pc.transform.position = new Vector3(30, 0, 30);
        // The first call is lethal and respawns the player at z = -5 with full health. The 0.5
        // that follows at once leaves health at 1.
        pc.Damage(1, 0);
        pc.Damage(0.5f, 0);
        Assert.Equal((-5f, true, true, 1f), (pc.transform.position.z, pc.canMove, pc.canDeath, pc.health));
        // 101 frames are 2.02 s; after that, damage applies again and 0.5 comes off.
        Host.Frames(101);
        pc.Damage(0.5f, 0);
        Assert.Equal(0.5f, pc.health);
    }

    [Fact]
    public void ScoreboardAndAddScoreToPlayer()
    {
        var pc = Online();
        Join("Player", new Vector3(0, 0, 10));
        GameController.Instance.AddScoreToPlayer(PhotonView.Get(pc.gameObject).viewID);
        Assert.Equal("KILLS : 1", Text("Score"));
        GameObject.Find("Name 3").GetComponent<Text>().text = "old";
        GameController.Instance.UpdateScores();
        // The three rows list Bob with 0 kills and Ann with 1. The third row and the stale "old"
        // in slot 3 come back empty.
        Assert.Equal("Bob 0 Ann 1  ", string.Join(" ", Enumerable.Range(0, 3).Select(i => Text("Name " + i) + " " + Text("Kills " + i))) + Text("Name 3"));
    }

    [Fact]
    public void PauseShowsPanelAndAdThenExitQuits()
    {
        Online();
        GameController.Instance.ButtonPause();
        // One ad was shown when the game scene started, so pausing brings the count to 2.
        Assert.Equal(("1", 2), (Shown(All("Pause")), Logged("Ad shown")));
        GameController.Instance.Exit();
        Assert.True(Host.Quit);
    }

    [Fact] // every 3 s, up to 25, more than 40 units away
    public void PickupsSpawnFarFromThePlayerUpToTheCap()
    {
        var pc = Online();
        // 150 frames are 3 s, one spawn period, giving one drop.
        Host.Frames(150);
        Assert.Equal(1, AddAmmo.drops);
        // At the cap of 25 no pack spawns during the next 3 s. The count is then lowered to 1 and
        // four packs are moved onto the player before another 3 s pass.
        AddAmmo.drops = 25;
        Host.Frames(150);
        AddAmmo.drops -= 24;
        for (int i = 0; i < 4; i++)
            GameObject.Find("ammoPack (" + i + ")").transform.position = pc.transform.position;
        Host.Frames(150);
        Assert.Equal(1, AddAmmo.drops);
    }

    [Fact]
    public void PickupsHealAndFillAmmo()
    {
        var pc = Online();
        var drops = GameObject.Find("AddAmmo").GetComponent<AddAmmo>().dropObj;
        for (int i = 0; i < 5; i++)
        {
            // Example: at frame 7, 7 % 3 = 1, so two frames run to frame 9, and the following
            // frame holds the pickup's own HUD update.
            Host.Frames(3 - Time.frameCount % 3); // the HUD's own refresh is not in the next frame
            pc.health = i == 0 ? 0.9f : 0.2f;
            Object.Instantiate(drops[i], pc.transform.position, Quaternion.identity);
            Host.Frames(1);
            // The first two packs restore health to 1, from 0.9 and from 0.2; the other three
            // leave 0.2, shown as "HEALTH : 20".
            Assert.Equal((i < 2 ? 1 : 0.2f, i < 2 ? "HEALTH : 100" : "HEALTH : 20"), (pc.health, Text("Health")));
        }
        Assert.Equal((10009, 10007, 10029, "9/10000"), (pc.AMMO_PISTOL, pc.AMMO_GUN, pc.AMMO_AUTO, Text("Ammo pistol")));
        Assert.Equal((true, 0), (pc.sndITEMS.isPlaying, AddAmmo.drops));
    }

    [Fact]
    public void ZombieChasesAndHitsOrIsRemoved()
    {
        var pc = Online();
        var near = PhotonNetwork.InstantiateSceneObject("zombie", pc.transform.position + new Vector3(0, 0, 8), Quaternion.identity, 0, null);
        var far = PhotonNetwork.InstantiateSceneObject("zombie", new Vector3(0, 0, 60), Quaternion.identity, 0, null);
        var high = PhotonNetwork.InstantiateSceneObject("zombie", new Vector3(0, 5, 0), Quaternion.identity, 0, null);
        var remote = Join("zombie", new Vector3(0, 0, 30));
        Assert.Equal((true, false), (near.GetComponent<AudioSource>().isPlaying, remote.GetComponent<NavMeshAgent>().enabled));
        // Steps until the first hit lands, giving up after 2000 frames, so the next check starts
        // right at that hit.
        for (int i = 0; i < 2000 && pc.health == 1; i++)
            Host.Frames(1);
        Assert.Equal("HEALTH : 80", Text("Health"));
        Host.Frames(18);
        // A second hit follows within 18 frames. The remote zombie, whose agent is off, stays at z
        // = 30.
        Assert.Equal(("HEALTH : 60", -1, 30f), (Text("Health"), pc.zombieNum, remote.transform.position.z));
        // The zombie 60 units out and the one at height 5 are removed from the scene and from the
        // room.
        Assert.Empty(Host.Objects.Intersect(new[] { far, high }));
        Assert.DoesNotContain(far, RoomServer.Objects);
    }

    [Fact]
    public void ShotZombieLeavesItsDollPushedAway()
    {
        var pc = Online();
        var zombie = Join("zombie", pc.transform.position + new Vector3(0, 0, 10));
        Aim(pc.transform.position.x, 1, 5);
        pc.SetShoot(true);
        // 78 frames of fire leave the zombie alive; it is gone after the 79th.
        Host.Frames(13 * 6);
        Assert.Contains(zombie, Host.Objects);
        Host.Frames(1);
        Assert.DoesNotContain(zombie, Host.Objects);
        var doll = GameObject.Find("zombie doll(Clone)").transform;
        Assert.Equal("ZDoll", doll.GetChild(0).tag);
        // The shot runs from z = -5 toward z = 5, so the doll's body is pushed along +z, away from
        // the shooter.
        Assert.True(doll.GetChild(1).GetComponent<Rigidbody>().velocity.z > 0);
    }

    [Fact] // also: the focus quit only after 160 s
    public void GameAdsAndTheFocusQuit()
    {
        Online();
        Assert.Equal(1, Logged("Ad shown"));
        // 5 + 6000 frames are 120.1 s, so losing focus shows an ad but does not quit. After 2000
        // more, 8005 frames are 160.1 s, and the same event quits.
        Host.Frames(6000);
        Host.Focus(false);
        Assert.Equal((2, false), (Logged("Ad shown"), Host.Quit));
        Host.Frames(2000);
        Host.Focus(false);
        Assert.True(Host.Quit);
    }

    [Fact]
    public void SpeedFollowsForwardMovement()
    {
        var pc = Online();
        Host.Frames(100);
        for (int i = 0; i < 3; i++)
        {
            // Steps the player 0.1 backward along its facing each frame, three times.
            pc.transform.position += pc.transform.rotation * new Vector3(0, 0, -0.1f);
            Host.Frames(1);
        }
        Assert.Equal(-0.3f, Anim(pc).GetFloat("Speed"), 3);
        Host.Frames(1);
        // With no movement, one frame takes Speed from -0.3 to -0.27, a tenth of the way back to
        // zero.
        Assert.Equal(-0.27f, Anim(pc).GetFloat("Speed"), 3);
    }

    [Fact]
    public void NameLabelTurnsToTheCameraByYawOnly()
    {
        Online();
        var label = Join("Player", new Vector3(10, 0, 10)).transform.FindChild("pName");
        Host.Frames(1);
        var toCamera = Camera.main.transform.position - label.position;
        var yaw = System.Math.Atan2(toCamera.x, toCamera.z) * 180 / System.Math.PI;
        // The label faces directly away from the camera, 180 degrees from the camera's heading,
        // and has no pitch.
        Assert.Equal((yaw + 180) % 360, label.rotation.eulerAngles.y, 1);
        Assert.Equal(0, label.rotation.eulerAngles.x, 3);
    }

    [Fact]
    public void ClickingCoinLogsAndClickingSignHidesIt()
    {
        Online();
        // The coin sits toward x = -10 and the sign toward x = 10 from the player at z = -5.
        Aim(-10, 1, -5);
        Press(KeyCode.Mouse0);
        Aim(10, 1, -5);
        Press(KeyCode.Mouse0);
        Assert.Equal((1, "0"), (Logged("+++"), Shown(All("Sign"))));
    }

    [Fact]
    public void DemoGuiShowsStateAndConnectOrDisconnect()
    {
        Start("online");
        Host.Frames(1);
        // The GUI lines are rebuilt each frame: the state label, then the one button that fits
        // that state.
        Assert.Equal(new[] { "Connecting", "[Connect]" }, Host.Gui);
        Host.Frames(4);
        Assert.Equal(new[] { "Joined", "[Disconnect]" }, Host.Gui);
        Host.Click("Disconnect");
        Host.Frames(2);
        Assert.Equal(new[] { "Disconnected", "[Connect]" }, Host.Gui);
        GameObject.Find("DemoGui").GetComponent<DemoBoxesGui>().HideUI = true;
        Host.Frames(1);
        Assert.Empty(Host.Gui);
    }

    [Fact]
    public void MasterCreatesSixBoxes()
    {
        Online();
        // Six boxes in two columns at x = ±4.5, each column stepping down from y = 5.5 to 3.5.
        Assert.Equal("(-4.50, 5.50, 0.00)(-4.50, 4.50, 0.00)(-4.50, 3.50, 0.00)(4.50, 5.50, 0.00)(4.50, 4.50, 0.00)(4.50, 3.50, 0.00)",
            string.Concat(All("Physics Box(Clone)").Select(b => b.transform.position.ToString())));
    }

    [Fact] // also: nothing when not joined
    public void InstantiateCubeMakesOwnOrSceneBoxes()
    {
        Start("online");
        // Before joining, the spawner makes nothing.
        GameObject.Find("CubeSpawner").SendMessage("OnClick");
        Assert.Empty(All("Physics Box(Clone)"));
        Host.Frames(5);
        GameObject.Find("CubeSpawner").SendMessage("OnClick");
        var own = All("Physics Box(Clone)").Last();
        Assert.Equal(("(-10.00, 3.50, 5.00)", 1), (own.transform.position.ToString(), PhotonView.Get(own).ownerId));
        Aim(-3, 0, 5);
        Press(KeyCode.Mouse0);
        var scene = All("Physics Box(Clone)").Last();
        // A clicked scene box appears 5 units above the hit point and belongs to the room (owner
        // 0), not to player 1.
        Assert.Equal((5f, 0), (scene.transform.position.y - InputToEvent.inputHitPos.y, PhotonView.Get(scene).ownerId));
    }

    [Fact]
    public void OwnerDragsBoxes()
    {
        Online();
        var box = All("Physics Box(Clone)")[0].transform;
        var start = box.position;
        Host.Press(KeyCode.Mouse0);
        Host.Frames(1);
        // The stub's pointer starts at the screen centre (400, 300). Moving it by (+100, +50)
        // pixels shifts the box by (0.1, 0, 0.05), that is 0.001 per pixel.
        Host.Pointer(500, 350);
        Host.Frames(2);
        Assert.Equal((start + new Vector3(0.1f, 0, 0.05f)).ToString(), box.position.ToString());
    }

    [Fact]
    public void BoxesOwnershipColourPhysicsAndDestroy()
    {
        var pc = Online();
        var box = Join("Physics Box", pc.transform.position + new Vector3(0, 1, 4));
        Host.Frames(1);
        string Colour() => box.GetComponent<Renderer>().material.color.ToString();
        // Bob's box arrives kinematic and green on this client.
        Assert.Equal((true, new Color(0, 1, 0).ToString()), (box.GetComponent<Rigidbody>().isKinematic, Colour()));
        Aim(box.transform.position.x, 1.5f, box.transform.position.z);
        Press(KeyCode.Mouse0);
        // The first click takes ownership and turns the box red; the second logs "Already mine"
        // once.
        Press(KeyCode.Mouse0);
        Assert.Equal((1, new Color(1, 0, 0).ToString(), 1), (PhotonView.Get(box).ownerId, Colour(), Logged("Already mine")));
        Host.Press(KeyCode.LeftShift);
        // Shift is still held, so this click changes the colour away from red.
        Press(KeyCode.Mouse0);
        Assert.NotEqual(new Color(1, 0, 0).ToString(), Colour());
        Press(KeyCode.Mouse1);
        Assert.DoesNotContain(box, Host.Objects);
    }

    [Fact] // refused when neither owner nor master
    public void NetworkDestroyRefusedForOthersViewWhenNotMaster()
    {
        Start("online");
        var box = Join("Physics Box", new Vector3(0, 1, 0));
        // Five frames let the local client join after Bob's box exists, so it is neither the box's
        // owner nor the master.
        Host.Frames(5);
        box.SendMessage("OnPressRight");
        Host.Frames(1);
        Assert.Contains(box, Host.Objects);
        Assert.Equal((false, 1), (PhotonNetwork.isMasterClient, Logged("Error: Failed to network-remove")));
    }
}
