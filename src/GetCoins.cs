/*
 * Logs a marker whenever this object's collider is clicked with the mouse.
 */
using UnityEngine;

public class GetCoins : MonoBehaviour {

    void OnMouseDown()
    {

        Debug.Log("+++");
   

    }
}
