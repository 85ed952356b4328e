/*
 * Draws Photon's detailed connection state plus one button that connects with the project's
 * settings or disconnects, depending on the current connection; HideUI turns the whole GUI off.
 */
using UnityEngine;


public class DemoBoxesGui : MonoBehaviour
{
    public bool HideUI;


    void OnGUI()
    {
        if (this.HideUI)
        {
            return;
        }

        GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());

        if (!PhotonNetwork.connected)
        {
            if (GUILayout.Button("Connect"))
            {
                PhotonNetwork.ConnectUsingSettings(null);
            }
        }
        else
        {
            if (GUILayout.Button("Disconnect"))
            {
                PhotonNetwork.Disconnect();
            }
        }
    }
}
