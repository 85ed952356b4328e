/************
  To remove hiccups...
  Put on root of a networked prefab
  with rigidbody
*************/
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class OnAwakePhysicsSettings : Photon.MonoBehaviour
{
    public void Awake()
    {
        // if the view is remote-controlled for this client we deactivate local physics interaction
        if (!this.photonView.isMine)
        {
            var rb = this.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Remote copies are moved by network updates. Kinematic bodies keep local physics
                // from fighting them.
                rb.isKinematic = true;
            }
            else
            {
                // 2d physics, if available
                var rb2d = this.GetComponent<Rigidbody2D>();
                // A 2D body is only checked when no 3D Rigidbody is present.
                if (rb2d != null) rb2d.isKinematic = true;
            }
        }
        
    }
}
