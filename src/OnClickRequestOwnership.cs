/*
 * On click with Shift held, sends a random color to all clients; otherwise asks to take over the
 * PhotonView unless this client already owns it.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class OnClickRequestOwnership : Photon.MonoBehaviour
{
    public void OnClick()
    {
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            Vector3 col = new Vector3(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f));
            // Buffered via the server, so players who join later replay every color call in order.
            this.photonView.RPC("ColorRpc", PhotonTargets.AllBufferedViaServer, col);
        }
        else
        {
            if (this.photonView.ownerId == PhotonNetwork.player.ID)
            {
                Debug.Log("Not requesting ownership. Already mine.");
                return;
            }
            this.photonView.RequestOwnership();
        }
    }


    [PunRPC]
    public void ColorRpc(Vector3 col)
    {
        // Vector3 x, y and z map to red, green and blue; alpha is 1.
        Color color = new Color(col.x, col.y, col.z);
        gameObject.GetComponent<Renderer>().material.color = color;
    }
}
