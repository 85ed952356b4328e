/*
 * Pickup that, when any collider tagged Player enters its trigger, applies its type's effect to
 * the PhotonPController singleton, refreshes ammo and GUI, plays the item sound and destroys
 * itself. Start and OnDisable keep AddAmmo.drops counting live pickups, which caps spawning.
 */
using UnityEngine;

public class DropObject : MonoBehaviour {


    [System.Serializable]
    public enum ObjType {HP_PACK_30,HP_PACK_100,AMMO_PISTOL,AMMO_SHOTGUN,AMMO_AUTO}
    public ObjType objType;

    void Start()
    {
      AddAmmo.drops++;
    }

   void OnTriggerEnter(Collider coll)
   {
       if (coll.tag == "Player")
       {
           if (objType==ObjType.HP_PACK_30)
           {
               // Health is on a 0 to 1 scale, so this adds 30%; e.g. 0.85 becomes 1.15 and is
               // clamped back to 1.
               PhotonPController.Instance.health += 0.3f;
               if (PhotonPController.Instance.health>1)
               {
                   PhotonPController.Instance.health = 1;
               }
           }

           if (objType == ObjType.HP_PACK_100)
           {
               PhotonPController.Instance.health = 1;               
           }
           
               if (objType == ObjType.AMMO_PISTOL)
               {
                   PhotonPController.Instance.AMMO_PISTOL += 10;
               }
               if (objType == ObjType.AMMO_SHOTGUN)
               {                   
                   // Shotgun pickups feed AMMO_GUN, which GameController shows in 8-round
                   // magazines.
                   PhotonPController.Instance.AMMO_GUN += 8;
               }
               if (objType == ObjType.AMMO_AUTO)
               {
                   PhotonPController.Instance.AMMO_AUTO += 30;
               }
               PhotonPController.Instance.UpdateAMMO();

           PhotonPController.Instance.UpdGUI();

           PhotonPController.Instance.sndITEMS.Play();
           Destroy(this.gameObject);
       }
   }

    void OnDisable()
    {
        AddAmmo.drops--;
    }
}
