/*
 * On a right-press message, logs and destroys this object for every client through
 * PhotonNetwork.Destroy.
 */
using UnityEngine;


public class OnClickRightDestroy : MonoBehaviour
{
    public void OnPressRight()
    {
        Debug.Log("RightClick Destroy");

        PhotonNetwork.Destroy(gameObject);
    }
}
