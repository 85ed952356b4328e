/*
 * On joining a room, only the master client spawns six "Physics Box" scene objects, two stacks of
 * three at x -4.5 and 4.5, so clients that join later as non-masters add none.
 */
using UnityEngine;


public class Demo2DJumpAndRun : MonoBehaviour
{
    void OnJoinedRoom()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Scene objects belong to the room rather than to the creating player.
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 5.5f, 0), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 4.5f, 0), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 3.5f, 0), Quaternion.identity, 0, null);

        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 5.5f, 0), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 4.5f, 0), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 3.5f, 0), Quaternion.identity, 0, null);
    }
}
