/*
 * On an OnClick message while joined to a room, network-spawns Prefab by name: type 0 as a
 * player-owned object three units above this one, type 1 as a room-owned object five units above
 * the last input hit; other types do nothing.
 */
using UnityEngine;

public class InstantiateCube : MonoBehaviour
{
    public GameObject Prefab;

    public int InstantiateType;

    public bool showGui;


    void OnClick()
    {
        if (PhotonNetwork.connectionStateDetailed != PeerState.Joined)
        {
            return;
        }


        switch (this.InstantiateType)
        {
            case 0:
                PhotonNetwork.Instantiate(this.Prefab.name, this.transform.position + 3 * Vector3.up, Quaternion.identity, 0);
                break;
            case 1:
                PhotonNetwork.InstantiateSceneObject(this.Prefab.name, InputToEvent.inputHitPos + new Vector3(0, 5, 0), Quaternion.identity, 0, null);
                break;
        }
    }
}
