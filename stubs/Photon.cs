// Stand-in for Photon PUN classic (1.x) and its room server, in this one process: the local client
// and, on the host side (RoomServer), the other players of the room. Each step answers a frame
// later, as a network would. Also PUN's utility scripts InputToEvent and PlayerVariables. Not
// PUN's code: written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

public class PunRPC : Attribute { }

public enum PhotonTargets { All, AllBufferedViaServer }

public enum PeerState { Disconnected, Connecting, JoinedLobby, Joining, Joined }

public class PhotonPlayer
{
    public int ID;
    public string name;
    int score;

    // PUN's score extension.
    public int GetScore() => score;
    public void AddScore(int scoreToAdd) => score += scoreToAdd;
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public PhotonPlayer owner;
    public int ownerId => owner == null ? 0 : owner.ID;
    public bool isMine => owner == PhotonNetwork.player || owner == null && PhotonNetwork.isMasterClient;

    public static PhotonView Get(GameObject gameObj) => gameObj.GetComponent<PhotonView>();

    public void RequestOwnership() => owner = PhotonNetwork.player;

    // Every target the game uses includes this client, so the method runs here.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool found = false;
        foreach (var c in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
            foreach (var m in Host.Methods(c.GetType(), methodName).Where(m => m.IsDefined(typeof(PunRPC), false) && m.GetParameters().Length == parameters.Length))
            {
                Host.Run(m, c, parameters);
                found = true;
            }
        if (!found)
            Debug.LogError("PhotonView " + viewID + " has no [PunRPC] method " + methodName);
    }
}

// Nothing to synchronise in one process.
public class PhotonTransformView : UnityEngine.MonoBehaviour
{
    public void SetSynchronizedValues(Vector3 speed, float turnSpeed) { }
}

public static class PhotonNetwork
{
    public static PhotonPlayer player;
    public static Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();
    public static PeerState connectionStateDetailed;
    internal static PhotonPlayer master;
    internal static int lastPlayerId, lastViewId;
    internal static List<GameObject> spawned = new List<GameObject>();

    public static bool connected => connectionStateDetailed >= PeerState.JoinedLobby;
    public static bool isMasterClient => connectionStateDetailed == PeerState.Joined && master == player;

    internal static void Reset()
    {
        player = new PhotonPlayer { ID = -1 };
        connectionStateDetailed = PeerState.Disconnected;
        master = null;
        lastPlayerId = lastViewId = 0;
        spawned.Clear();
    }

    static PhotonNetwork() => Reset();

    static void Later(PeerState now, Action answer)
    {
        connectionStateDetailed = now;
        Host.network.Add(answer);
    }

    static void Answer(PeerState state, string callback)
    {
        connectionStateDetailed = state;
        Host.Broadcast(callback, null);
    }

    public static void ConnectUsingSettings(string gameVersion) => Later(PeerState.Connecting, () => Answer(PeerState.JoinedLobby, "OnJoinedLobby"));

    // Fails when no other player has opened a room.
    public static void JoinRandomRoom() => Later(PeerState.Joining, () =>
    {
        if (master == null) Answer(PeerState.JoinedLobby, "OnPhotonRandomJoinFailed");
        else Enter();
    });

    public static void CreateRoom(string roomName) => Later(PeerState.Joining, () =>
    {
        master = player;
        Enter();
    });

    static void Enter()
    {
        player.ID = ++lastPlayerId;
        Answer(PeerState.Joined, "OnJoinedRoom");
    }

    // Leaving the room removes what was network-instantiated.
    public static void Disconnect()
    {
        spawned.ForEach(UnityEngine.Object.Destroy);
        spawned.Clear();
        if (master == player)
            master = null;
        connectionStateDetailed = PeerState.Disconnected;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) => RoomServer.Instantiate(player, prefabName, position, rotation);

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (isMasterClient)
            return RoomServer.Instantiate(null, prefabName, position, rotation);
        Debug.LogError("Failed to InstantiateSceneObject " + prefabName + ": only the master client can.");
        return null;
    }

    public static void Destroy(GameObject targetGo)
    {
        if (PhotonView.Get(targetGo).isMine || isMasterClient)
        {
            UnityEngine.Object.Destroy(targetGo);
            spawned.Remove(targetGo);
        }
        else
            Debug.LogError("Failed to network-remove " + targetGo.name + ": this client is neither its owner nor the master client.");
    }
}

// The host side of the room: other players join and create their objects.
public static class RoomServer
{
    // What the room holds: the other players see these.
    public static IEnumerable<GameObject> Objects => PhotonNetwork.spawned;

    // The first player in opens the room and is its master client.
    public static PhotonPlayer Join(string name)
    {
        var other = new PhotonPlayer { ID = ++PhotonNetwork.lastPlayerId, name = name };
        PhotonNetwork.master ??= other;
        return other;
    }

    // The view ID is the owner's ID x 1000 + n, set before Awake.
    public static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        var o = Host.Copy(PhotonNetwork.PrefabCache[prefabName], position, rotation, copy =>
        {
            var view = PhotonView.Get(copy);
            view.owner = owner;
            view.viewID = (owner == null ? 0 : owner.ID) * 1000 + ++PhotonNetwork.lastViewId;
        });
        PhotonNetwork.spawned.Add(o);
        return o;
    }
}

// On the camera: a press, click or drag of the pointer reaches the object under it.
public class InputToEvent : UnityEngine.MonoBehaviour
{
    public static Vector3 inputHitPos;
    public bool Dragging;
    public Vector2 DragVector;
    GameObject pressed;
    Vector3 pressedAt;

    void Update()
    {
        var pointer = Input.mousePosition;
        if (Input.GetMouseButtonDown(1))
            Hit()?.SendMessage("OnPressRight", null, SendMessageOptions.DontRequireReceiver);
        if (Input.GetMouseButtonDown(0))
        {
            pressed = Hit();
            pressedAt = pointer;
        }
        if (Input.GetMouseButton(0))
        {
            DragVector = new Vector2(pointer.x - pressedAt.x, pointer.y - pressedAt.y);
            Dragging |= DragVector.x != 0 || DragVector.y != 0;
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (!Dragging && pressed != null && Hit() == pressed)
                pressed.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            Dragging = false;
        }
    }

    GameObject Hit()
    {
        RaycastHit hit;
        if (!Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity))
            return null;
        inputHitPos = hit.point;
        return hit.collider.gameObject;
    }
}

public static class PlayerVariables
{
    // A copy of the material; the player ID's bits pick red, green and blue.
    public static Material GetMaterial(Material original, int playerId)
    {
        var m = (Material)original.Clone();
        m.color = new Color(playerId & 1, playerId >> 1 & 1, playerId >> 2 & 1);
        return m;
    }
}
