using UnityEngine;

/// <summary>
/// The online scene's start: connects, joins a random room or creates one, then creates the local
/// player at a respawn point.
/// </summary>
public class NetworkController : MonoBehaviour
{
	void Start()
	{
		GameController.Instance.ShowWaitMenu();
		PhotonNetwork.ConnectUsingSettings("1.0");
	}

	void OnJoinedLobby()
	{
		PhotonNetwork.JoinRandomRoom();
	}

	void OnPhotonRandomJoinFailed()
	{
		PhotonNetwork.CreateRoom(null);
	}

	void OnJoinedRoom()
	{
		GameController.Instance.HideWaitMenu();
		PhotonNetwork.Instantiate("Player", GameController.Instance.GetNewPosition(), Quaternion.identity, 0);
	}
}
